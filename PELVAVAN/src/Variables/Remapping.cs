/*
 * Maps names to replacement values. Remap overwrites value only when the name is a key and
 * otherwise leaves it unchanged.
 */
using System.Collections.Generic;

namespace PELVAVAN.Variables
{
	class Remapping
	{
		public Remapping() {
			dict = new Dictionary<string, string>();
		}

		internal Dictionary<string, string> dict {
			get; set;
		}

		internal void Remap(string name, ref string value) {
			if (dict.ContainsKey(name)) { 
				value = dict[name];
			}
		}

	}
}
