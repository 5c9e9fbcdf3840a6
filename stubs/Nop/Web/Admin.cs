// Stand-in for the shop host's (nopCommerce) Nop.Web admin area types that the plug-in uses: the
// admin controller base, catalog models, the product picker's model factory, system warnings and
// the AutoMapper extensions behind ToModel and ToEntity.
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Catalog;
using Nop.Data;
using Nop.Web.Areas.Admin.Models.Catalog;
using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Controllers
{
    [Area("Admin")]
    public abstract class BaseAdminController : Nop.Web.Framework.Controllers.BaseController { }
}

namespace Nop.Web.Areas.Admin.Models.Catalog
{
    public record ProductModel : BaseNopEntityModel
    {
        public string Name { get; set; }
    }

    public record CategoryModel : BaseNopEntityModel
    {
        public string Name { get; set; }
    }

    public record ManufacturerModel : BaseNopEntityModel
    {
        public string Name { get; set; }
    }

    /// <summary>The product picker: the shop's products to choose from.</summary>
    public record AddProductToCategorySearchModel : BaseSearchModel
    {
        public IList<SelectListItem> AvailableProducts { get; set; } = new List<SelectListItem>();
    }

    public record AddProductToCategoryModel : BaseNopModel
    {
        public IList<int> SelectedProductIds { get; set; } = new List<int>();
    }
}

namespace Nop.Web.Areas.Admin.Factories
{
    public interface ICategoryModelFactory
    {
        Task<AddProductToCategorySearchModel> PrepareAddProductToCategorySearchModelAsync(AddProductToCategorySearchModel searchModel);
    }

    public class CategoryModelFactory : ICategoryModelFactory
    {
        private readonly IRepository<Product> _productRepository;

        public CategoryModelFactory(IRepository<Product> productRepository) => _productRepository = productRepository;

        /// <summary>
        /// Every product is loaded at once, ordered by name, into AvailableProducts. In nopCommerce
        /// the picker's search model holds no product list: it fills filter choices and fetches
        /// products page by page through a separate grid request.
        /// </summary>
        public async Task<AddProductToCategorySearchModel> PrepareAddProductToCategorySearchModelAsync(AddProductToCategorySearchModel searchModel)
        {
            searchModel.SetGridPageSize();
            searchModel.AvailableProducts = _productRepository.Table.OrderBy(p => p.Name).ToList()
                .Select(p => new SelectListItem { Text = p.Name, Value = p.Id.ToString() }).ToList();
            return searchModel;
        }
    }
}

namespace Nop.Web.Areas.Admin.Models.Common
{
    public enum SystemWarningLevel
    {
        Pass,
        Warning,
        Fail
    }

    public record SystemWarningModel : BaseNopModel
    {
        public SystemWarningLevel Level { get; set; }
        public string Text { get; set; }
        public bool DontEncode { get; set; }
    }

    /// <summary>Published when the System warnings page is built, so consumers can add theirs.</summary>
    public class SystemWarningCreatedEvent
    {
        public IList<SystemWarningModel> SystemWarnings { get; } = new List<SystemWarningModel>();
    }
}

namespace Nop.Web.Areas.Admin.Infrastructure.Mapper.Extensions
{
    public static class MappingExtensions
    {
        /// <summary>The mapper built by the host from the plug-ins' profiles.</summary>
        public static IMapper Mapper { get; set; }

        public static TModel ToModel<TModel>(this BaseEntity entity) where TModel : BaseNopEntityModel =>
            Mapper.Map<TModel>(entity);

        public static TEntity ToEntity<TEntity>(this BaseNopModel model) where TEntity : BaseEntity =>
            Mapper.Map<TEntity>(model);

        public static TEntity ToEntity<TEntity, TModel>(this TModel model, TEntity entity) where TEntity : BaseEntity where TModel : BaseNopModel =>
            Mapper.Map(model, entity);

        public static TModel ToSettingsModel<TModel>(this Nop.Core.Configuration.ISettings settings) where TModel : BaseNopModel, ISettingsModel =>
            Mapper.Map<TModel>(settings);

        public static TSettings ToSettings<TSettings, TModel>(this TModel model, TSettings settings)
            where TSettings : class, Nop.Core.Configuration.ISettings where TModel : BaseNopModel, ISettingsModel =>
            Mapper.Map(model, settings);
    }
}

namespace Nop.Web.Infrastructure.Cache
{
    public static class NopModelCacheDefaults
    {
        public static string WidgetPrefixCacheKey => "Nop.pres.widget";
    }
}
