using System;
using System.Collections;
using System.Text;

namespace DRAVEVIO.Robotics.Processes.Arc
{	
	/// <summary>
	/// Summary description for DataTextHelper.
	/// </summary>
	public class DataTextHelper
	{

        /// <summary>
        /// Gets the factory-specific welding data stored in string data
        /// </summary>
        /// <param name="data"></param>
        /// <param name="values"></param>
        public static void GetSubValues(string data, out string[] values)
        {
            // Brackets are checked and stripped first, so unbracketed input throws. The split is
            // on every comma, nested ones too: "[1,2,3]" gives "1", "2", "3", but "[a,[b,c]]"
            // gives "a", "[b", "c]". Use GetValues when elements can nest.
            data = GetInternalData(data);
            values = data.Split(',');
        }

        /// <summary>
        /// Removes brackets from input string data.  Removes first character 
        /// and last string.
        /// </summary>
        /// <param name="data">Input data string.</param>
        /// <returns>Returns modified input data string.</returns>
        public static string GetInternalData(string data)
        {
            // Whitespace is trimmed first so it is not taken for the bracket positions. A null
            // string throws here.
            data = data.Trim();
            // A length below 3 also rejects "[]", so an empty bracket pair throws instead of
            // giving an empty string.
            if (data.Length < 3 || data[0] != '[' || data[data.Length - 1] != ']')
            {
                throw new Exception(string.Format("The string '{0}' is missing initial or final bracket", data));
            }

            // Only the outermost pair is removed: "[1,[2]]" becomes "1,[2]".
            return data.Substring(1, data.Length - 2);
        }

        /// <summary>
        /// Creates a path of strings by separating the items with backslash
        /// </summary>
        /// <param name="subPath"></param>
        /// <returns></returns>
        public static string CreatePath(string[] subPath)
        {
            StringBuilder sb = new StringBuilder();
            // The first item is read without a check, so an empty array throws.
            sb.Append(subPath[0]);
            for(int i=1; i < subPath.Length - 1; i++)
            {
                sb.Append("\\");
                sb.Append(subPath[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates a string [,, ...,] of all the argument items separated by commas and 
        /// bracketed by [].
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string CreateValues(params string[] items)
        {
            StringBuilder vals = new StringBuilder();
            vals.Append("[");
            for( int i=0; i< items.Length; i++)
            {
                vals.Append(items[i]);
                vals.Append(",");
            }
            // Drops the comma written after the last item: ("a", "b") gives "[a,b]".
            vals.Remove(vals.Length - 1, 1);		// remove the last comma!
            vals.Append("]");
            return vals.ToString();
        }

        /// <summary>
        /// Gets the values of a complex structure. This method really only retrieves
        /// the primary level of structure - e.g. "'[element[n]]'" will become 
        /// one element, "'[element, element]', '[element], 'element'".
        /// </summary>
        /// <param name="stVal">User type as a string</param>
        /// <returns>Arrays within arrays</returns>
        public static ArrayList GetValues(string stVal)
        {
            ArrayList retVal = new ArrayList();
            // level counts open groups. While it is above zero, commas belong to the current
            // element and do not split it.
            int level = 0;
            // Holds the character that closes the current top-level group: ']' for a bracket, or
            // '"' for a quoted string.
            char closingBrace = '[';
            int iFrom = 0; //index of the first element
            bool addElement = false;

            for (int ii = 0; ii < stVal.Length; ++ii)
            {
                char ch = stVal[ii];
                if (level == 0)
                {
                    switch (ch)
                    {
                        case '\"':
                            level++;
                            closingBrace = '\"';
                            iFrom = ii;
                            break;
                        case ',':
                            addElement = true;
                            break;
                        default:
                            if (ch == '[') 
                            {
                                level++;
                                closingBrace = ']';
                                iFrom = ii;
                            }
                            else
                            {
                                // A plain character at top level only ends an element when it is
                                // the last one. Otherwise the next comma ends it.
                                addElement = ii == stVal.Length - 1;
                            }
                            break;
                    }
                }
                else
                {
                    if (ch == '[')
                    {
                        ++level;
                    }
                    else if (ch == closingBrace)
                    {
                        level--;
                        // A closed group is emitted here only at the end of the string. Elsewhere
                        // the comma after it does that.
                        addElement = level == 0 && ii == stVal.Length - 1;
                    }
                }
                
                if (addElement)
                {
                    string sElement;
                    // At the end of the string the last character belongs to the element; at a
                    // comma the element stops just before it. 1,[2,3],"a,b" yields 1, [2,3] and
                    // "a,b" with its quotes kept. Spaces after commas stay in the element.
                    if (ii == stVal.Length - 1)
                    {
                        sElement = stVal.Substring(iFrom);
                    }
                    else
                    {
                        sElement = stVal.Substring(iFrom, ii - iFrom);
                    }
                    retVal.Add(sElement);
                    iFrom = ii + 1;
                    addElement = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Removes all the quteation marks in the incoming stirng and returns it as a new string.
        /// </summary>
        /// <param name="textToModify">Input string with quteation marks.</param>
        /// <returns>string without quotation marks.</returns>
        public static string RemoveQuotationMarks(string textToModify)
        {
            // Anything thrown inside the try, as for null input, returns the input unchanged.
            string modifiedString = textToModify;
            
            try
            {
                int position = textToModify.IndexOf("\"");
                if (position >= 0)
                {
                    modifiedString = textToModify.Replace("\"", "");
                }
                
            }
            catch (Exception)
            {
            }
            return modifiedString;
        }

        /// <summary>
        /// Removes the brackets [] from the arguments
        /// </summary>
        /// <param name="inArr"></param>
        /// <returns></returns>
        private string[] RemoveBrackets(string[] inArr)
        {
            // Changes the passed array in place and returns that same array. Every bracket is
            // removed, inner ones too.
            for (int i = 0; i <= inArr.Length - 1; i++)
            {
                inArr[i] = inArr[i].Replace("[", "");
                inArr[i] = inArr[i].Replace("]", "");
            }
            return inArr;
        }
	}
}
