/*
 * Describes one variable: its name, a default format text, a help document path built from the
 * name, and the delegate that calculates its value.
 */
using System;

namespace PELVAVAN.Variables
{
    public class Variable
    {
        public Variable() { }
        
        public Variable(String name_, calcVariableDelegate calc_) {
            Name = name_;
            DefaultFormat = GetDefaultFormat(name_, null);
            calc = calc_;
            Help = generateHelpFilePath(name_ + "_var_desc.xaml");
        }

        public Variable(String name_, String[] arguments, calcVariableDelegate calc_)
        {
            Name = name_;
            DefaultFormat = GetDefaultFormat(name_, arguments);
            calc = calc_;
            Help = generateHelpFilePath(name_ + "_var_desc.xaml");
        }
        
        public String Name {
            get;
            set;
        }

        /// <summary>
        /// Neither constructor sets Format, so it stays null until assigned.
        /// </summary>
        public string Format {
			get; set;
        }
                
        public string DefaultFormat {
            get;
            set;
        }
		
		public String Help {
			get; set;
		}
		
        internal calcVariableDelegate calc {
            get;
            set;
        }

        private static string GetDefaultFormat(string name_, string[] arguments)
        {
            string arg = "";
            if (arguments != null && arguments.Length > 0)
            { 
                arg = ":" + string.Join(":",arguments);
            }
            // Doubled braces are literal braces in String.Format. For example, "Date" with
            // arguments {"a","b"} gives "{Date:a:b}", and with no arguments gives "{Date}".
            return String.Format("{{{0}{1}}}", name_, arg);
        }

        private static string generateHelpFilePath(string fileName)
        {
            // For example, the name "Date" gives "FlowDocuments/Date_var_desc.xaml". The path is
            // relative, and whether the file exists is not checked here.
            return "FlowDocuments/" + fileName;
        }
    }
}
