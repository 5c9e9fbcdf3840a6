/*
 * Adds a foreign key from ContentId to the content table, so deleting a content record also
 * deletes its manufacturer links; the other columns follow nopCommerce's default mapping of the
 * entity's properties.
 */
using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Data.Extensions;
using Nop.Data.Mapping.Builders;
using System.Data;

namespace MelveVo.Plugin.Misc.ContentManager.Data
{
    public class ContentManufacturerBuilder : NopEntityBuilder<ContentManufacturer>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table
                .WithColumn(nameof(ContentManufacturer.ContentId)).AsInt32()
                    .ForeignKey<ContentRecord>(onDelete: Rule.Cascade);
        }

        #endregion
    }
}
