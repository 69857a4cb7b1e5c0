/*
 * Records, for one rename item, which variables appear in each of its string properties.
 * propertyDict is keyed by the property's PropertyInfo, and each value keeps the owning object,
 * the property and the variables found, by name.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

namespace PELVAVAN.Variables
{
	internal class ItemVariablesManager
    {
		internal ItemVariablesManager() { 
			propertyDict = new Dictionary<PropertyInfo, ProvidersForProperty>();
		}

		public class ProvidersForProperty {
			public ProvidersForProperty() {
				// Names compare ignoring case, so {Date} and {date} share one entry.
				variables = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);
			}
			public Object dataSource {
				get;
				set;
			}
			public System.Reflection.PropertyInfo propertyInfo {
				get;
				set;
			}
            
			public Dictionary<string, Variable> variables {
				get;
				set;
			}
		}

		public Dictionary<PropertyInfo, ProvidersForProperty> propertyDict {
			get; set;
		}
	}
}
