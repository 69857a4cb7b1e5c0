using System;
using System.Collections.Generic;
using System.Linq;

using PELVAVAN.Variables;
using PELVAVAN.Variables.MiscFileInfo;

using System.Xml.Serialization;
using System.Reflection;


namespace PELVAVAN.Singletons
{
	public class VariablesManager {
        /// <summary>
        /// Singleton
        /// </summary>
        private static readonly VariablesManager _instance = new VariablesManager();

        // Need this here because the providers have map with information that need to be serialized.
		private HashSet<BaseVariableProvider>					allProviders_;
		
        /// <summary>
        /// map each item to variable references in its properties
        /// </summary>
        [XmlArrayItem("File")]
        private Dictionary<BaseRenameItem, ItemVariablesManager> itemToVariablesDict_ = new Dictionary<BaseRenameItem, ItemVariablesManager>();

        /// <summary>
        /// Singleton instance of the variables manager.
        /// </summary>
        public static VariablesManager Instance
        {
            get
            {
                return _instance;
            }
        }
        
        // singletons hide constructors.
		private VariablesManager() {
			// The set is filled once here, so every caller of the singleton sees the same three
			// provider instances.
			allProviders_ = new HashSet<BaseVariableProvider>();
			CreateProviders_();			
		}

        /// <summary>
        /// returns all the specific providers
        /// </summary>
		public List<BaseVariableProvider> Providers {
			get { return allProviders_.ToList();}
		}

        /// <summary>
        /// return a list of supported metafile variables
        /// </summary>
        [XmlIgnore]
        public IEnumerable<Variable> MiscVariables {
            get {				
                return GetProvider_(typeof(MiscFileInfoProvider)).GetSupportedVariables();
            }
        }

        /// <summary>
        /// create all the providers we have
        /// </summary>
		void CreateProviders_() {
            /// Need to add any new provider to here, to enable the variables mapping
			allProviders_.Add(new MiscFileInfoProvider());
			allProviders_.Add(new GenericImageInfoProvider<BitmapAccessor>("Image metadata", "IMG_"));
			allProviders_.Add(new GenericImageInfoProvider<EXIFAccessor>("Image EXIF metadata", "EXIF_"));
		}

        /// <summary>
        /// return refernce to the provider whose type is providerType.
        /// </summary>
		BaseVariableProvider GetProvider_(Type providerType) {
			// Matches the exact runtime type only; a subclass of providerType is not found and the
			// call throws.
			var provider = allProviders_.Where(b => b.GetType().Equals(providerType)).FirstOrDefault();
			if (provider == null) {
				throw new ArgumentException("This type of provider is not exist.");
			}
			return provider;
		}

        /// <summary>
        /// return reference to a provider that knows to provide the variable. 
        /// </summary>
		BaseVariableProvider FindProviderForVariable(string variableName) {
			// The first provider whose IsVariableValid accepts the name wins; HashSet order is not
			// defined, so two providers accepting the same name give no fixed winner.
			return
				allProviders_.
				FirstOrDefault(provider => provider.IsVariableValid(variableName));
		}

        /// <summary>
        /// map a variable to source of information in a user give string for 'dataSource'.
        /// </summary>
		internal void LocateVariable(BaseRenameItem item, Object dataSource, PropertyInfo sourcePropertyInfo) {
            // property may be null
            var targetPropertyValue = (string)sourcePropertyInfo.GetValue(dataSource, null);
			if (targetPropertyValue == null) {
				return;
			}
			
			// Null means no variable text was found, not an empty list.
			var variablesInUserString = VariableChecker.GetVariableStrings(targetPropertyValue);
		
			ItemVariablesManager itemVarManager = null;
			bool isInDict = false;
            // An item with no tracked variables is only added to the map once a property actually
            // yields a known variable.
            if (itemToVariablesDict_.ContainsKey(item)) { 
				isInDict = true;
				itemVarManager = itemToVariablesDict_[item];
			} else { 
				if (variablesInUserString == null) { 			
					return;
				}
				itemVarManager = new ItemVariablesManager();
			}

			// Ignore-case keys make "{Filesize}" and "{FILESIZE}" one entry, so the first spelling
			// seen is kept.
			Dictionary<string,Variable> varNameToVariableDict = new Dictionary<string, Variable>(StringComparer.OrdinalIgnoreCase);

			// remove whatever metavariables(and its properties) we have from this property, before any change.
			itemVarManager.propertyDict.Remove(sourcePropertyInfo);

			// The old entry for this property is already removed, so clearing all variables from
			// the text still drops the stale mapping, and the item with its last one.
			if (variablesInUserString == null) {
				if (itemVarManager.propertyDict.Count == 0) {
					itemToVariablesDict_.Remove(item);
				}
				return;
			}

			foreach (var variableFromText in variablesInUserString) {
                
				// Variable text that no provider accepts is skipped silently and does not keep the
				// item in the map.
				var provider = FindProviderForVariable(variableFromText);
				if (provider != null) { 
					//keep the variable name(new freshly allocated string), 
					// and not the old variable object
					if (!varNameToVariableDict.ContainsKey(variableFromText)) { 
						varNameToVariableDict.Add(variableFromText, provider.GetMetaVariableObject(variableFromText));
					}
				}
			}

			if (varNameToVariableDict.Count > 0) {
				ItemVariablesManager.ProvidersForProperty variableProviders;

				variableProviders = new ItemVariablesManager.ProvidersForProperty();
				variableProviders.dataSource = dataSource;
				variableProviders.propertyInfo = sourcePropertyInfo;
				variableProviders.variables = varNameToVariableDict;
				itemVarManager.propertyDict.Add(sourcePropertyInfo, variableProviders);

				if (isInDict == false) { 
					itemToVariablesDict_.Add(item, itemVarManager);
				}
            // remove the item from map, since its last property was not having variables
            } else if (isInDict == true && itemVarManager.propertyDict.Count == 0) { 
                itemToVariablesDict_.Remove(item);                
			}			
		}

		internal ItemVariablesManager GetVariablesManagerForItem(BaseRenameItem item) {			
			if (itemToVariablesDict_.ContainsKey(item)) { 
				return itemToVariablesDict_[item];
			}
			return null;
		}

        internal void GarbageVariables(System.Collections.IEnumerator removedItems)
        {
            // Reset runs first so an enumerator the caller has already walked still visits every
            // removed item.
            removedItems.Reset();
			while (removedItems.MoveNext()) {
				itemToVariablesDict_.Remove((BaseRenameItem)removedItems.Current);
			}
        }


        /// <summary>
        /// Returns a variable by simple name
        /// </summary>
        /// <param name="variableName">The simple name of the variable to get its copy</param>
        /// <param name="providerType">The type of the provider that holds the variable</param>
        /// <returns>Variable, that correspond to the simple name</returns>
        internal Variable GetMetaVariableBySimpleName(string variableName, Type providerType)
        {
            // Same exact-type lookup as GetProvider_, repeated here; an unknown type throws rather
            // than returning null.
            var provider = allProviders_.Where(b => b.GetType().Equals(providerType)).FirstOrDefault();
            if (provider == null)
            {
                throw new ArgumentException("This type of provider is not exist.");
            }
            return provider.GetMetaVariableBySimpleName(variableName);
        }
    }
}
