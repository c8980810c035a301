/*
 * Calls TypeManager.RegisterPackages with empty package and converter arrays. Lookup maps a Java
 * type name to a managed Type and returns null when no mapping exists.
 */
namespace Java.Interop {
	class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			global::Java.Interop.TypeManager.RegisterPackages (
				new string[] {
				},
				new global::System.Converter<string, global::System.Type> [] {
				}
			);
		}
		
		static global::System.Type Lookup (string[] mappings, string javaType)
		{
			var type = global::Java.Interop.TypeManager.LookupTypeMapping (mappings, javaType);
			if (type == null)
				return null;
			return global::System.Type.GetType (type);
		}
	}
}
