/*
 * Rejects an admin content record whose Title or Widget is empty, and reports each failure with a
 * message that the localization service looks up by resource key.
 */
using FluentValidation;
using MelveVo.Plugin.Misc.ContentManager.Models.Admin;
using Nop.Services.Localization;
using Nop.Web.Framework.Validators;

namespace MelveVo.Plugin.Misc.ContentManager.Validators.Admin
{
    public class ContentValidator : BaseNopValidator<ContentRecordModel>
    {
        public ContentValidator(ILocalizationService localizationService)
        {
            // NotEmpty also fails text that is only whitespace, and each rule reports on its own,
            // so a record missing both fields gets two messages.
            RuleFor(x => x.Title)
                .NotEmpty()
                .WithMessageAwait(localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.Title.Required"));

            RuleFor(x => x.Widget)
                .NotEmpty()
                .WithMessageAwait(localizationService.GetResourceAsync("Admin.MelveVo.Plugin.Misc.ContentManager.Content.Fields.Widget.Required"));
        }
    }
}
