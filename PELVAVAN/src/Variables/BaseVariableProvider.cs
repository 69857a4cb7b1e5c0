/*
 * Keeps a provider's variables in a dictionary keyed by name, ignoring case. Subclasses register
 * entries through AddVariable, and lookups first reduce a full variable string to its simple name
 * with VariableChecker.GetSimpleName.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELVAVAN.Variables
{
	public class BaseVariableProvider
	{

		public BaseVariableProvider()
		{
			DescriptionSmall = "";
		}

		internal bool IsVariableValid(string variable)
		{
			return variables_.ContainsKey(VariableChecker.GetSimpleName(variable));
		}

		protected Variable AddVariable(Variable variable)
		{
			// Dictionary.Add throws ArgumentException when the name is already present, and "Size"
			// and "size" count as the same name.
			variables_.Add(variable.Name, variable);
			return variable;
		}

		internal Variable GetMetaVariableObject(string variable)
		{
			// A null simple name means the string could not be parsed, so null is returned instead
			// of querying the dictionary.
			if (null != VariableChecker.GetSimpleName(variable))
			{
				return GetMetaVariableBySimpleName(VariableChecker.GetSimpleName(variable));
			}
			return null;
		}

		internal Variable GetMetaVariableBySimpleName(string simpleVariableName)
		{
			if (variables_.ContainsKey(simpleVariableName))
			{
				return variables_[simpleVariableName];
			}
			return null;
		}
	
		internal List<Variable> GetSupportedVariables()
		{
			// Returns a new list, so callers can change it without touching the registry.
			return variables_.Values.ToList();
		}

		protected Dictionary<string, Variable> variables_ = new Dictionary<string, Variable>( StringComparer.OrdinalIgnoreCase );
		
		public string DescriptionSmall { get; set; }
	}

}
