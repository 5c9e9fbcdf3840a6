// Stand-in for the shop host's (nopCommerce) Nop.Web.Framework: base models and grid helpers,
// controller and view component bases, filters, model factories for locales, ACL and stores, the
// validator base, the admin menu, widget zones, the theme and the request's work and store context.
using System.ComponentModel;
using AutoMapper;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ActionConstraints;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Security;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Data;
using Nop.Services.Customers;
using Nop.Services.Localization;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Web.Framework.Models;

namespace Nop.Web.Framework.Models
{
    public record BaseNopModel
    {
        public Dictionary<string, string> CustomProperties { get; set; } = new();
    }

    public record BaseNopEntityModel : BaseNopModel
    {
        public virtual int Id { get; set; }
    }

    /// <summary>A grid's request: the page (from 1) and its size.</summary>
    public record BaseSearchModel : BaseNopModel
    {
        public int Page { get; set; } = 1;
        public int PageSize { get; set; } = 15;

        /// <summary>
        /// The default size is a fixed 15 here, where nopCommerce takes the admin area's configured
        /// grid page size and also fills the page sizes to choose from.
        /// </summary>
        public void SetGridPageSize(int pageSize = 15)
        {
            Page = 1;
            PageSize = pageSize;
        }
    }

    /// <summary>A grid's answer: one page of rows and the count of all.</summary>
    public record BasePagedListModel<T> : BaseNopModel where T : BaseNopModel
    {
        public IEnumerable<T> Data { get; set; } = new List<T>();
        public int RecordsTotal { get; set; }
        public int RecordsFiltered { get; set; }
    }

    public interface ISettingsModel
    {
        int ActiveStoreScopeConfiguration { get; set; }
    }

    public interface ILocalizedLocaleModel
    {
        int LanguageId { get; set; }
    }

    public interface ILocalizedModel<TLocalizedModel>
    {
        IList<TLocalizedModel> Locales { get; set; }
    }

    public interface IAclSupportedModel
    {
        IList<int> SelectedCustomerRoleIds { get; set; }
        IList<SelectListItem> AvailableCustomerRoles { get; set; }
    }

    public interface IStoreMappingSupportedModel
    {
        IList<int> SelectedStoreIds { get; set; }
        IList<SelectListItem> AvailableStores { get; set; }
    }
}

namespace Nop.Web.Framework.Models.Extensions
{
    public static class PagedListExtensions
    {
        /// <summary>
        /// The searchModel argument is ignored here. nopCommerce echoes the request's draw counter
        /// back to the data table from it.
        /// </summary>
        public static TListModel PrepareToGrid<TListModel, TModel, TObject>(this TListModel listModel, BaseSearchModel searchModel,
            IPagedList<TObject> objectList, Func<IEnumerable<TModel>> dataFillFunction)
            where TListModel : BasePagedListModel<TModel> where TModel : BaseNopModel
        {
            listModel.Data = dataFillFunction().ToList();
            listModel.RecordsTotal = listModel.RecordsFiltered = objectList.TotalCount;
            return listModel;
        }

        public static async Task<TListModel> PrepareToGridAsync<TListModel, TModel, TObject>(this TListModel listModel, BaseSearchModel searchModel,
            IPagedList<TObject> objectList, Func<IAsyncEnumerable<TModel>> dataFillFunction)
            where TListModel : BasePagedListModel<TModel> where TModel : BaseNopModel
        {
            var data = new List<TModel>();
            await foreach (var item in dataFillFunction())
                data.Add(item);
            listModel.Data = data;
            listModel.RecordsTotal = listModel.RecordsFiltered = objectList.TotalCount;
            return listModel;
        }

        /// <summary>The search model's page of an in-memory list.</summary>
        public static IPagedList<T> ToPagedList<T>(this IList<T> list, BaseSearchModel searchModel)
        {
            var pageSize = Math.Max(searchModel.PageSize, 1);
            var pageIndex = Math.Max(searchModel.Page - 1, 0);
            return new PagedList<T>(list.Skip(pageIndex * pageSize).Take(pageSize), list.Count);
        }
    }
}

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>A label taken from the locale resources of the working language.</summary>
    public class NopResourceDisplayNameAttribute : DisplayNameAttribute
    {
        public NopResourceDisplayNameAttribute(string resourceKey) => ResourceKey = resourceKey;

        public string ResourceKey { get; }

        public override string DisplayName =>
            EngineContext.Current.Resolve<ILocalizationService>().GetResourceAsync(ResourceKey).GetAwaiter().GetResult();
    }
}

namespace Nop.Web.Framework.Mvc
{
    /// <summary>An empty JSON answer.</summary>
    public class NullJsonResult : JsonResult
    {
        public NullJsonResult() : base(null) { }
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BaseController : Controller
    {
        /// <summary>
        /// The redirect carries no address of the page that was denied, which nopCommerce passes
        /// along so the user can return there.
        /// </summary>
        protected virtual IActionResult AccessDeniedView() =>
            RedirectToAction("AccessDenied", "Security", new { area = "Admin" });

        protected virtual async Task<IActionResult> AccessDeniedDataTablesJson() =>
            Json(new { error = await EngineContext.Current.Resolve<ILocalizationService>().GetResourceAsync("Admin.AccessDenied.Description") });
    }

    /// <summary>Sets a bool action argument to whether the posted form holds the named button.</summary>
    public class ParameterBasedOnFormNameAttribute : ActionFilterAttribute
    {
        private readonly string _formKeyName;
        private readonly string _actionParameterName;

        public ParameterBasedOnFormNameAttribute(string formKeyName, string actionParameterName)
        {
            _formKeyName = formKeyName;
            _actionParameterName = actionParameterName;
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var request = context.HttpContext.Request;
            context.ActionArguments[_actionParameterName] = request.HasFormContentType && request.Form.ContainsKey(_formKeyName);
        }
    }

    /// <summary>Selects the action only for a posted form that holds one of the named buttons.</summary>
    public class FormValueRequiredAttribute : ActionMethodSelectorAttribute
    {
        private readonly string[] _submitButtonNames;

        public FormValueRequiredAttribute(params string[] submitButtonNames) => _submitButtonNames = submitButtonNames;

        /// <summary>
        /// Button names are matched only exactly. In nopCommerce the attribute can also match names
        /// by prefix and takes only POST requests, while here any request with form content counts.
        /// </summary>
        public override bool IsValidForRequest(RouteContext routeContext, ActionDescriptor action)
        {
            var request = routeContext.HttpContext.Request;
            return request.HasFormContentType && _submitButtonNames.Any(name => request.Form.ContainsKey(name));
        }
    }
}

namespace Nop.Web.Framework.Components
{
    public abstract class NopViewComponent : ViewComponent { }
}

namespace Nop.Web.Framework.Infrastructure
{
    public static class AdminWidgetZones
    {
        public static string ProductDetailsBlock => "admin_product_details_block";
        public static string CategoryDetailsBlock => "admin_category_details_block";
        public static string ManufacturerDetailsBlock => "admin_manufacturer_details_block";
    }
}

namespace Nop.Web.Framework.Menu
{
    public class SiteMapNode
    {
        public string SystemName { get; set; }
        public string Title { get; set; }
        public string ControllerName { get; set; }
        public string ActionName { get; set; }
        public RouteValueDictionary RouteValues { get; set; }
        public string Url { get; set; }
        public List<SiteMapNode> ChildNodes { get; set; } = new();
        public string IconClass { get; set; }
        public bool Visible { get; set; }
    }

    public interface IAdminMenuPlugin : Nop.Services.Plugins.IPlugin
    {
        Task ManageSiteMapAsync(SiteMapNode rootNode);
    }
}

namespace Nop.Web.Framework.Factories
{
    public interface ILocalizedModelFactory
    {
        Task<IList<T>> PrepareLocalizedModelsAsync<T>(Func<T, int, Task> configure = null) where T : ILocalizedLocaleModel, new();
    }

    public class LocalizedModelFactory : ILocalizedModelFactory
    {
        private readonly ILanguageService _languageService;

        public LocalizedModelFactory(ILanguageService languageService) => _languageService = languageService;

        /// <summary>One locale model a language, each handed to configure.</summary>
        public async Task<IList<T>> PrepareLocalizedModelsAsync<T>(Func<T, int, Task> configure = null) where T : ILocalizedLocaleModel, new()
        {
            var locales = new List<T>();
            foreach (var language in await _languageService.GetAllLanguagesAsync(true))
            {
                var locale = new T { LanguageId = language.Id };
                if (configure != null)
                    await configure(locale, language.Id);
                locales.Add(locale);
            }
            return locales;
        }
    }

    public interface IAclSupportedModelFactory
    {
        Task PrepareModelCustomerRolesAsync<TModel, TEntity>(TModel model, TEntity entity, bool ignoreAclMappings)
            where TModel : IAclSupportedModel where TEntity : BaseEntity, IAclSupported;
    }

    public class AclSupportedModelFactory : IAclSupportedModelFactory
    {
        private readonly IAclService _aclService;
        private readonly ICustomerService _customerService;

        public AclSupportedModelFactory(IAclService aclService, ICustomerService customerService)
        {
            _aclService = aclService;
            _customerService = customerService;
        }

        /// <summary>The entity's roles as the selection (unless ignored), and every role as a choice.</summary>
        public async Task PrepareModelCustomerRolesAsync<TModel, TEntity>(TModel model, TEntity entity, bool ignoreAclMappings)
            where TModel : IAclSupportedModel where TEntity : BaseEntity, IAclSupported
        {
            if (!ignoreAclMappings && entity != null)
                model.SelectedCustomerRoleIds = (await _aclService.GetAclRecordsAsync(entity)).Select(a => a.CustomerRoleId).ToList();
            model.AvailableCustomerRoles = (await _customerService.GetAllCustomerRolesAsync(true)).Select(r => new SelectListItem
            {
                Text = r.Name, Value = r.Id.ToString(), Selected = model.SelectedCustomerRoleIds.Contains(r.Id)
            }).ToList();
        }
    }

    public interface IStoreMappingSupportedModelFactory
    {
        Task PrepareModelStoresAsync<TModel, TEntity>(TModel model, TEntity entity, bool ignoreStoreMappings)
            where TModel : IStoreMappingSupportedModel where TEntity : BaseEntity, IStoreMappingSupported;
    }

    public class StoreMappingSupportedModelFactory : IStoreMappingSupportedModelFactory
    {
        private readonly IStoreMappingService _storeMappingService;
        private readonly IStoreService _storeService;

        public StoreMappingSupportedModelFactory(IStoreMappingService storeMappingService, IStoreService storeService)
        {
            _storeMappingService = storeMappingService;
            _storeService = storeService;
        }

        /// <summary>The entity's stores as the selection (unless ignored), and every store as a choice.</summary>
        public async Task PrepareModelStoresAsync<TModel, TEntity>(TModel model, TEntity entity, bool ignoreStoreMappings)
            where TModel : IStoreMappingSupportedModel where TEntity : BaseEntity, IStoreMappingSupported
        {
            if (!ignoreStoreMappings && entity != null)
                model.SelectedStoreIds = (await _storeMappingService.GetStoreMappingsAsync(entity)).Select(m => m.StoreId).ToList();
            model.AvailableStores = (await _storeService.GetAllStoresAsync()).Select(s => new SelectListItem
            {
                Text = s.Name, Value = s.Id.ToString(), Selected = model.SelectedStoreIds.Contains(s.Id)
            }).ToList();
        }
    }
}

namespace Nop.Web.Framework.Validators
{
    public abstract class BaseNopValidator<TModel> : AbstractValidator<TModel> where TModel : class { }

    public static class ValidatorExtensions
    {
        /// <summary>The message of a rule, from a task (a locale resource lookup).</summary>
        public static IRuleBuilderOptions<TModel, TProperty> WithMessageAwait<TModel, TProperty>(
            this IRuleBuilderOptions<TModel, TProperty> rule, Task<string> message) =>
            rule.WithMessage(message.GetAwaiter().GetResult());
    }
}

namespace Nop.Web.Framework.Themes
{
    public interface IThemeContext
    {
        Task<string> GetWorkingThemeNameAsync();
    }

    public class ThemeContext : IThemeContext
    {
        /// <summary>
        /// Always gives this fixed theme name, whereas nopCommerce picks the theme chosen for the
        /// store or by the customer.
        /// </summary>
        public Task<string> GetWorkingThemeNameAsync() => Task.FromResult("DefaultClean");
    }
}

namespace Nop.Web.Framework
{
    /// <summary>The sign-in stand-in: the customer whose id is in the "customer" cookie, else the administrator; the language in the "language" cookie, else the first.</summary>
    public class WebWorkContext : IWorkContext
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IRepository<Customer> _customerRepository;
        private readonly ILanguageService _languageService;

        public WebWorkContext(IHttpContextAccessor httpContextAccessor, IRepository<Customer> customerRepository, ILanguageService languageService)
        {
            _httpContextAccessor = httpContextAccessor;
            _customerRepository = customerRepository;
            _languageService = languageService;
        }

        private int CookieId(string name) =>
            int.TryParse(_httpContextAccessor.HttpContext?.Request.Cookies[name], out var id) ? id : 0;

        public async Task<Customer> GetCurrentCustomerAsync()
        {
            var id = CookieId("customer");
            // No guest customer is ever created, unlike nopCommerce, which makes one for an
            // unknown visitor. An unknown or missing cookie id falls back to the user named admin,
            // and First throws where no such user exists.
            return _customerRepository.Table.FirstOrDefault(c => c.Id == id)
                ?? _customerRepository.Table.First(c => c.Username == "admin");
        }

        public async Task<Language> GetWorkingLanguageAsync()
        {
            var languages = await _languageService.GetAllLanguagesAsync();
            var id = CookieId("language");
            return languages.FirstOrDefault(l => l.Id == id) ?? languages.First();
        }
    }

    /// <summary>The current store is the first store.</summary>
    public class WebStoreContext : IStoreContext
    {
        private readonly IStoreService _storeService;

        public WebStoreContext(IStoreService storeService) => _storeService = storeService;

        /// <summary>
        /// nopCommerce matches the request's host against the stores' hosts. Here the host is never
        /// consulted, and First throws when there are no stores.
        /// </summary>
        public async Task<Store> GetCurrentStoreAsync() => (await _storeService.GetAllStoresAsync()).First();
    }
}
