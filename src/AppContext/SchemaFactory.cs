using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;

namespace AppContext {
	/// <summary>
	/// 用于创建 Schema。
	/// </summary>
	public static class SchemaFactory {
		/// <summary>
		/// 文档标识的 Schema 的 Guid。
		/// </summary>
		public static Guid DocGuidSchemaGuid { get; } = new Guid("05E0BF2D-5E51-4442-B227-FEFA0697A780");

		/// <summary>
		/// 文档标识的 Schema。
		/// </summary>
		public static Schema DocGuidSchema { get; } = createDocGuidSchema();

		/// <summary>
		/// DocGuidSchemaGuid is declared above DocGuidSchema, so static initialization sets it
		/// before this runs. Moving it below would make Lookup use an unset Guid. Lookup reuses a
		/// schema already in memory, such as one from an opened document, instead of building a
		/// second one under the same Guid.
		/// </summary>
		private static Schema createDocGuidSchema() {
			Schema schema = Schema.Lookup(DocGuidSchemaGuid);
			if (schema != null) {
				return schema;
			}

			//创建新的 Schema
			var builder = new SchemaBuilder(DocGuidSchemaGuid);
			//指定对项目有读取权限，包括其它程序，但对族构件无效。如果不设定，则默认为都不允许读取。
			builder.SetReadAccessLevel(AccessLevel.Public);
			//指定对项目有写入权限，只属于本供应商的应用程序。如果不设定，则默认为都不允许修改。
			builder.SetWriteAccessLevel(AccessLevel.Vendor);
			//设置供应商标识。
			builder.SetVendorId("ZENRITIA");
			//设置 Schema 的唯一标识。
			builder.SetSchemaName("DocGuidSchema");
			//for documentation purposes
			builder.SetDocumentation("标识文档的 GUID，各文档不会相同");
			//制订拥有创建Schema的应用程序的 Guid。
			builder.SetApplicationGUID(Global.AppGuid);
			//添加要用的变量（需要保存的数据）名称与数据类型。
			FieldBuilder field = builder.AddSimpleField("Guid", typeof(Guid));
			field.SetDocumentation("文档的 Guid，用于唯一标识一个文档。");
			// Documents keep the definition they were saved with, so changing a field name or type
			// here requires a new Guid.
			return builder.Finish();  //当 Schema 写入文档后，将无法再修改。
		}

		/// <summary>
		/// 应用程序版本的 Schema 的 Guid。
		/// </summary>
		public static Guid AppVersionSchemaGuid { get; } = new Guid("DB19D96B-A445-490B-9B43-236C8FA2F1B1");

		/// <summary>
		/// 标识应用程序版本的 Schema。
		/// </summary>
		public static Schema AppVersionSchema { get; } = createAppVersionSchema();

		/// <summary>
		/// Same lookup-then-build pattern. Read access is Vendor here, unlike the document Guid
		/// schema, so only applications with this vendor id can read the version.
		/// </summary>
		private static Schema createAppVersionSchema() {
			Schema schema = Schema.Lookup(AppVersionSchemaGuid);
			if (schema != null) {
				return schema;
			}

			//创建新的 Schema
			var builder = new SchemaBuilder(AppVersionSchemaGuid);
			//指定对项目有读取权限，包括其它程序。可用于取消内元素上附属的数据。对族构件无效。如果不设定，则默认为都不允许读取。
			builder.SetReadAccessLevel(AccessLevel.Vendor);
			//指定对项目有写入权限，可用于移除项目中的数据。如果不设定，则默认为都不允许修改。
			builder.SetWriteAccessLevel(AccessLevel.Vendor);
			//设置供应商标识。
			builder.SetVendorId("ZENRITIA");
			//设置 Schema 的唯一标识。
			builder.SetSchemaName("AppVersionSchema");
			//for documentation purposes
			builder.SetDocumentation("标识应用程序版本。");
			//Schema 保持应用程序实例的 Guid。
			builder.SetApplicationGUID(Global.AppGuid);
			//添加要用的变量（需要保存的数据）名称与数据类型。
			FieldBuilder field = builder.AddSimpleField("AppVersion", typeof(string));
			field.SetDocumentation("管综易的版本号。");
			return builder.Finish();  //当 Schema 写入文档后，将无法再修改。
		}

		/// <summary>
		/// 洞口对应的 Schema 的 Guid。
		/// </summary>
		public static Guid OpeningSchemaGuid { get; } = new Guid("60AD02EA-1019-4C82-B274-7F55A5855F97");

		/// <summary>
		/// 洞口对应的 Schema。
		/// </summary>
		public static Schema OpeningSchema { get; } = createOpeningSchema();

		/// <summary>
		/// Entities are read and written by these six field names and types. They must match the
		/// accessors exactly, and the Guid must change if any of them changes.
		/// </summary>
		private static Schema createOpeningSchema() {
			Schema schema = Schema.Lookup(OpeningSchemaGuid);
			if (schema != null) {
				return schema;
			}

			//创建新的 Schema
			var builder = new SchemaBuilder(OpeningSchemaGuid);
			//指定对项目有读取权限，包括其它程序。可用于取消内元素上附属的数据。对族构件无效。如果不设定，则默认为都不允许读取。
			builder.SetReadAccessLevel(AccessLevel.Vendor);
			//指定对项目有写入权限，可用于移除项目中的数据。如果不设定，则默认为都不允许修改。
			builder.SetWriteAccessLevel(AccessLevel.Vendor);
			//设置供应商标识。
			builder.SetVendorId("ZENRITIA");
			//设置 Schema 的唯一标识。
			builder.SetSchemaName("OpeningSchema");
			//for documentation purposes
			builder.SetDocumentation("标识应用程序版本。");
			//Schema 保持应用程序实例的 Guid。
			builder.SetApplicationGUID(Global.AppGuid);
			//添加要用的变量（需要保存的数据）名称与数据类型。
			FieldBuilder field = builder.AddSimpleField("HostInstanceUniqueId", typeof(string));
			field.SetDocumentation("管线构件所在链接文件的 UniqueId。");
			field = builder.AddSimpleField("HostUniqueId", typeof(string));
			field.SetDocumentation("宿主构件的 UniqueId。");
			field = builder.AddSimpleField("PipeInstanceUniqueId", typeof(string));
			field.SetDocumentation("管线构件所在链接文件的 UniqueId。");
			field = builder.AddSimpleField("PipeUniqueId", typeof(string));
			field.SetDocumentation("管线构件的 UniqueId。");
			field = builder.AddSimpleField("Insulation", typeof(bool));
			field.SetDocumentation("管线构件是否包含隔热层。");
			field = builder.AddSimpleField("Orthogonal", typeof(bool));
			field.SetDocumentation("洞口平直。");
			return builder.Finish();  //当 Schema 写入文档后，将无法再修改。
		}
	}
}
