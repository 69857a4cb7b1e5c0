/*
 * Uses reflection to collect every public string property of a rename item as owner and property
 * pairs. It also follows property values whose type's namespace contains "PELVAVAN". FindVariables
 * keeps only items that yield at least one pair.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PELVAVAN.Variables
{
	class RuntimeVariableSearcher
	{
		public class StringProperties {
			public List<KeyValuePair<object, PropertyInfo>> owner_propertyInfo_List = new List<KeyValuePair<object, PropertyInfo>>();
		}

		static public Dictionary<BaseRenameItem, StringProperties> FindVariables(BaseRenameItem[] items) {
			Dictionary<BaseRenameItem, StringProperties> ret = new Dictionary<BaseRenameItem, StringProperties>();
			StringProperties stringProps;
			foreach (BaseRenameItem o in items) {
				stringProps = FindVariablesFor(o);
				// Items with no string properties are left out, so the result can have fewer
				// entries than the array. An item repeated in the array makes Add throw.
				if (stringProps.owner_propertyInfo_List.Count > 0) { 
					ret.Add(o, stringProps);
				}
			}
			return ret;
		}


		static public StringProperties FindVariablesFor(Object parent) {
			StringProperties props = new StringProperties();
			PropertyInfo[] propInfoArr = parent.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
			foreach (PropertyInfo pInfo in propInfoArr) {
				
				// Only properties typed exactly as string are collected. Other types outside the
				// namespace, such as int or bool, are skipped.
				if (pInfo.PropertyType.Equals(typeof(string))) {
					props.owner_propertyInfo_List.Add(new KeyValuePair<object, PropertyInfo>(parent, pInfo));
					
				} else if (pInfo.PropertyType.Namespace != null && -1 != pInfo.PropertyType.Namespace.IndexOf("PELVAVAN")) {
					// enter next only if we float in our namespace
					var nextObj = pInfo.GetValue(parent, null);
					var resProps = FindVariablesFor(nextObj);
					if (resProps.owner_propertyInfo_List.Count > 0) { 
						// Nested pairs keep the nested object as owner, so writing through one of
						// them changes that object rather than the item.
						props.owner_propertyInfo_List.AddRange(resProps.owner_propertyInfo_List);						
					}
				}
			}
			
			return props;
		}
	}
}
