/*
 * Limits Widget to 100 characters and makes it required; every other ContentRecord column follows
 * nopCommerce's default mapping of its properties.
 */
using FluentMigrator.Builders.Create.Table;
using MelveVo.Plugin.Misc.ContentManager.Domain;
using Nop.Data.Mapping.Builders;

namespace MelveVo.Plugin.Misc.ContentManager.Data
{
    public class ContentRecordBuilder : NopEntityBuilder<ContentRecord>
    {
        #region Methods

        public override void MapEntity(CreateTableExpressionBuilder table)
        {
            table
                 .WithColumn(nameof(ContentRecord.Widget)).AsString(100).NotNullable();

        }

        #endregion
    }
}
