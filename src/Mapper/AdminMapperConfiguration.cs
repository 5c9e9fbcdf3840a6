/*
 * Registers AutoMapper maps in both directions between content records and their admin models, and
 * between the add-on settings and the settings model.
 */
using AutoMapper;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using MelveVo.Plugin.Misc.ContentManager.Models.Admin;
using Nop.Core.Infrastructure.Mapper;

namespace MelveVo.Plugin.Misc.ContentManager.Mapper
{
    public class AdminMapperConfiguration : Profile, IOrderedMapperProfile
    {
        public AdminMapperConfiguration()
        {
            // The ignored members are lists, locales and counts that the record does not hold;
            // ignoring them keeps AutoMapper's configuration check from rejecting unmatched
            // members and leaves them for the caller to fill.
            CreateMap<ContentRecord, ContentRecordModel>()
                .ForMember(dest => dest.Locales, mo => mo.Ignore())
                .ForMember(dest => dest.AvailableCustomerRoles, mo => mo.Ignore())
                .ForMember(dest => dest.SelectedCustomerRoleIds, mo => mo.Ignore())
                .ForMember(dest => dest.AvailableStores, mo => mo.Ignore())
                .ForMember(dest => dest.SelectedStoreIds, mo => mo.Ignore())
                .ForMember(dest => dest.CustomProperties, mo => mo.Ignore())
                .ForMember(dest => dest.NumberOfAvailableCategories, mo => mo.Ignore())
                .ForMember(dest => dest.NumberOfAvailableManufacturers, mo => mo.Ignore())
                .ForMember(dest => dest.AvailableCategories, mo => mo.Ignore())
                .ForMember(dest => dest.AvailableManufacturers, mo => mo.Ignore())
                ;

            // CreatedOnUtc is ignored, so mapping an edited model back onto a record keeps the
            // stored creation time.
            CreateMap<ContentRecordModel, ContentRecord>()
                .ForMember(dest => dest.CreatedOnUtc, mo => mo.Ignore());


            // Settings
            CreateMap<ContentSettings, ContentSettingsModel>()
                .ForMember(dest => dest.StoreUrl, mo => mo.Ignore())
                .ForMember(dest => dest.IsRegisted, mo => mo.Ignore());
            // Version is ignored, so saving the form never overwrites the stored Version.
            CreateMap<ContentSettingsModel, ContentSettings>()
                .ForMember(dest => dest.Version,mo=>mo.Ignore());


        }

        /// <summary>
        /// nopCommerce registers ordered profiles by ascending Order, so 0 places this one first.
        /// </summary>
        public int Order => 0;
    }
}
