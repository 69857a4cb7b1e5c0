using System;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

namespace PELVAVAN.HelpClasses
{
    /// <summary>
    /// Helpers shared by the rules, the variables and the windows.
    /// </summary>
    static class Utils
    {
        internal static string AppVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Name of the property the expression reads: GetPropertyName(() => CustomPosition.Text) gives
        /// "Text", the PropertyInfo.Name that ProcessManager keys the remapping with.
        /// </summary>
        internal static string GetPropertyName<T>(Expression<Func<T>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }

        /// <summary>
        /// Escapes the text for use inside a regex character class ("[...]").
        /// </summary>
        internal static string RegexEscape(string text)
        {
            return Regex.Replace(text, @"[\\\]\[\^-]", @"\$0");
        }

        /// <summary>
        /// Replaces every occurrence of find; an empty find leaves the text as it is.
        /// </summary>
        internal static string ReplaceString(string text, string find, string replace, StringComparison comparison)
        {
            if (string.IsNullOrEmpty(find))
            {
                return text;
            }

            StringBuilder result = new StringBuilder();
            int start = 0;
            int found;
            while (-1 != (found = text.IndexOf(find, start, comparison)))
            {
                result.Append(text, start, found - start).Append(replace);
                start = found + find.Length;
            }

            return result.Append(text, start, text.Length - start).ToString();
        }

        /// <summary>
        /// Matches one character that a Windows file name can't hold, whatever system the program
        /// runs on.
        /// </summary>
        internal static Regex CreateRegexToFindInvalidCharactersInFileName()
        {
            return new Regex("[" + RegexEscape("\\/:*?\"<>|") + @"\x00-\x1F]");
        }

        /// <summary>
        /// True when the custom date format formats a date when spliced into "{0:format}".
        /// </summary>
        internal static bool ValidateDateFormat(string format)
        {
            try
            {
                string.Format("{0:" + format + "}", DateTime.Now);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Deep copy of the rule through XmlSerializer, the way it is saved with the project; null
        /// when it can't be copied.
        /// </summary>
        internal static BaseRenameItem CloneItem(BaseRenameItem item)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(item.GetType());
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.Serialize(stream, item);
                    stream.Position = 0;
                    return (BaseRenameItem)serializer.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Follows a dotted binding path ("CustomPosition.Text") from context: owner is the object
        /// that holds the last property and property is that property.
        /// </summary>
        internal static void GetPropertyAndObject(string path, object context, out object owner, out PropertyInfo property)
        {
            owner = context;
            property = null;

            string[] names = path.Split('.');
            for (int index = 0; index < names.Length; index++)
            {
                property = owner.GetType().GetProperty(names[index]);
                if (index < names.Length - 1)
                {
                    owner = property.GetValue(owner, null);
                }
            }
        }

        /// <summary>
        /// The first visual descendant of root (depth first) that is a T; null when there is none.
        /// </summary>
        internal static T FindVisualChild<T>(DependencyObject root) where T : DependencyObject
        {
            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(root); index++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, index);
                T found = (child as T) ?? FindVisualChild<T>(child);
                if (null != found)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// True when no enabled element under root has a validation error.
        /// </summary>
        internal static bool IsValidAndEnabled(DependencyObject root)
        {
            return null == findFirstError_(root);
        }

        /// <summary>
        /// Text of the first validation error on an enabled element under root; "" when none.
        /// </summary>
        internal static string FindFirstError(DependencyObject root)
        {
            ValidationError error = findFirstError_(root);
            return (null == error || null == error.ErrorContent) ? "" : error.ErrorContent.ToString();
        }

        private static ValidationError findFirstError_(DependencyObject root)
        {
            UIElement element = root as UIElement;
            if (null != element && !element.IsEnabled)
            {
                return null;
            }

            if (Validation.GetHasError(root))
            {
                return Validation.GetErrors(root)[0];
            }

            for (int index = 0; index < VisualTreeHelper.GetChildrenCount(root); index++)
            {
                ValidationError error = findFirstError_(VisualTreeHelper.GetChild(root, index));
                if (null != error)
                {
                    return error;
                }
            }

            return null;
        }
    }
}
