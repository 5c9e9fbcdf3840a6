/*
 * Creates the plugin's five tables on install and removes them on uninstall. SkipMigrationOnUpdate
 * keeps nopCommerce from running it again when the plugin is updated.
 */
using MelveVo.Plugin.Misc.ContentManager.Domain;
using MelveVo.Plugin.Misc.ContentManager.Services;
using FluentMigrator;
using Nop.Data.Migrations;
using Nop.Core;
using FluentMigrator.Builders.Create.Table;
using FluentMigrator.Expressions;
using Nop.Data.Extensions;
using Nop.Services.Security;
using Nop.Services.Stores;
using Nop.Core.Domain.Localization;

namespace MelveVo.Plugin.Misc.ContentManager.Data
{
    [NopMigration("2020/07/05 16:33:23:6451431", "MelveVo.ContentManager base schema")]
    [SkipMigrationOnUpdate]
    public class SchemaMigration : Migration
    {
        /// <summary>
        /// Builds each table from its entity together with the matching builder's column rules.
        /// </summary>
        protected IMigrationManager _migrationManager;
        public SchemaMigration(IMigrationManager migrationManager)
        {
            _migrationManager = migrationManager;
        }

        public override void Up()
        {
            // Any existing tables are dropped first, so running Up again erases all stored content
            // before the tables are rebuilt empty.
            DropTables();
            //Create table Content 
            _migrationManager.BuildTable<ContentRecord>(Create);
            _migrationManager.BuildTable<ContentProduct>(Create);
            _migrationManager.BuildTable<ContentCategory>(Create);
            _migrationManager.BuildTable<ContentManufacturer>(Create);
            _migrationManager.BuildTable<ContentSlug>(Create);

        }

        public override void Down()
        {
            DropTables();
        }

        /// <summary>
        /// Link tables are dropped before the content table so no foreign key still points at it;
        /// each table is detected through its Id column, so a missing table is skipped rather than
        /// raising an error.
        /// </summary>
        private void DropTables()
        {
            if (Schema.Table("ZENDATRA_ContentSlug").Column("Id").Exists())
                Delete.Table("ZENDATRA_ContentSlug");
            if (Schema.Table("ZENDATRA_ContentManufacturer").Column("Id").Exists())
                Delete.Table("ZENDATRA_ContentManufacturer");
            if (Schema.Table("ZENDATRA_ContentCategory").Column("Id").Exists())
                Delete.Table("ZENDATRA_ContentCategory");
            if (Schema.Table("ZENDATRA_ContentProduct").Column("Id").Exists())
                Delete.Table("ZENDATRA_ContentProduct");
            if (Schema.Table("ZENDATRA_Content").Column("Id").Exists())
                Delete.Table("ZENDATRA_Content");
        }
    }
}
