/*
 * Adds a cascading foreign key from ContentId to the content table, so deleting a record removes
 * its slugs, and makes Slug a required text column of up to 400 characters.
 */
using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using System.Data;

namespace MelveVo.Plugin.Misc.ContentManager.Data
{
    public class ContentSlugBuilder : NopEntityBuilder<ContentSlug>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table
                .WithColumn(nameof(ContentSlug.ContentId)).AsInt32()
                    .ForeignKey<ContentRecord>(onDelete: Rule.Cascade)
                .WithColumn(nameof(ContentSlug.Slug)).AsString(400).NotNullable();
        }

        #endregion
    }

}
