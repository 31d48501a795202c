using System;
using System.Globalization;

namespace DRAVEVIO.Robotics.Processes.Arc
{
    /// <summary>
    /// Class to evaluate a relational string and determine if it yield true or false.
    /// </summary>
    public class Eval2Bool
    {
        private string e_input;
        private string e_tok;
        private string e_spelling;
        private bool e_error;
        private bool btmp;


        /// <summary>
        /// Constructor for the Eval2Bool class.
        /// </summary>
        public Eval2Bool()
        {
        }


        /// <summary>
        /// Calls recursive descent parser and evaluates the resulting expression to true or false.
        /// </summary>
        /// <param name="StrExpress">The expression.</param>
        /// <returns>True or false value from the expression evaluation.</returns>
        public bool EvalString2Bool(string StrExpress)
        {
            double val;

            try
            {
                val = Eval(StrExpress);
            }
            catch (Exception ex)
            {
                val = 0;
                throw ex;
            }

            // Note: RapidTrue = -1; RapidFalse = 0;
            if (val == -1)
            {
                return true;
            }
            else if (val == 0)
            {
                return false;
            }
            else
            {
                // Result not evaluated to bool.. force next line of defense exception..
                throw new ApplicationException();
            }
        }


        /// <summary>
        /// Calls the recursive descent parser.
        /// </summary>
        /// <param name="StrExpress">The expression.</param>
        /// <returns>The result from the recursive descent parse.</returns>
        private double Eval(string StrExpress)
        {
            // Clears the error flag and reads the first token before parsing at the lowest
            // precedence, 1. A flagged error or a token left over means the expression is
            // malformed.
            e_error = false;
            e_input = StrExpress;
            E_nxt();
            double v = E_prs(1);
            if (e_error || e_tok != "")
            {
                throw new InvalidIdentifierException();
            }
            return v;
        }


        /// <summary>
        /// Recursive descent parser. 
        /// 
        /// In order to get the operator precedence correct the parser starts
        /// by trying to match a valid primary operand (Factor) by prioritizing
        /// a higher precedence before returning to a lower level (regular select)
        /// To simplify E_function arguments call by an implicit integer assignment.
        /// This parser was originally missing unary support causing it
        /// to fail in Visual Studio due to out of bounds indexes
        /// </summary>
        /// <param name="p">Precedence indicator</param>
        /// <returns>The result from the recursive descent parse.</returns>
        private double E_prs(int p)
        {
            // Precedence climbing. An operator is applied only while p is at or below its level,
            // and its right operand is parsed one level higher, so equal levels group left.
            // Example: "1-2-3" is (1-2)-3 = -4, and "2^3^2" is (2^3)^2 = 64.
            double v = 0;

            // A valid primary operand is a number, an id (function), 
            // a unary operator on a factor, or an argument
            // within parenthesis (recursive call to top of parser)
            if (e_tok == "num")
            {
                v = Convert.ToDouble(e_spelling, CultureInfo.InvariantCulture);
                E_nxt();
            }
            else if (e_tok == "-")
            {
                E_nxt();
                // Unary minus parses its operand at level 11, so "-2^2" is -(2^2) = -4.
                v = -E_prs(11);
            }
            else if (e_tok == "not")
            {
                E_nxt();
                // "not" parses at level 6, so it covers arithmetic and comparisons but stops at
                // and/or. Example: "not 1=2" gives -1. Any nonzero operand counts as true.
                double tmp = E_prs(6);
                if (tmp == 0)
                {
                    v = -1;
                }
                else
                {
                    v = 0;
                }
            }
            else if (e_tok == "(")
            {
                E_nxt();
                v = E_prs(1);
                E_match(")");
            }
            else if (e_tok == "id")
            {
                // An identifier must be a function call with a parenthesized argument. A missing
                // parenthesis throws InvalidIdentifierException.
                string tmp = e_spelling;
                E_nxt();
                E_match("(");
                v = E_prs(1);
                E_match(")");
                v = E_function(tmp, v);
            }
            else if (e_tok == "true")
            {
                v = -1;
                E_nxt();
            }
            else if (e_tok == "false")
            {
                v = 0;
                E_nxt();
            }
            else if (e_error)
            {
                // A handled error has Occurred
                // and operator precedence leads to re-eval of an expression
                // so we return this value until the system catches up
            }
            else
            {
                // Our iteration ends here if we are parsing
                // a statement such as (A=B)
                // This also triggers a desired complete parse a[0]=[1]
                e_error = true;
            }
    
            // Allow for logical expression chaining of swiss fashion!
            // The | | | OR operator is unsupported
            while (true)
            {
                // math and bool operators and precedence values
                // Note a lower .AND precedence is desired in this context 
                // in order to better support flag [1]+[2]+[3]=3then()
                // precedence: (^=11)  (* / mod=10)  [unary](-,not=6)  (+-=7)  (= > < <>= <= >==6)  (and=5)  (or xor=4)  (eqv=3)  (imp=2)

                // RAPID differs from Visual Basic 6 by having Relations of higher precedence
                // than conditional operators
                // ( A=1 oR B=2 aNd C=3 )= -1 ==  TRUE (Visual Basic and RAPID)
                // ( A=1 aNd B=2 oR C=3 )= -1 == FALSE (RAPID != Visual Basic)
                if (e_error)
                    break;
                else if (p <= 11 & e_tok == "^")
                {
                    E_nxt();
                    v = Math.Pow(v, E_prs(12));
                }
                else if (p <= 10 & e_tok == "*")
                {
                    E_nxt();
                    v = v * E_prs(11);
                }
                else if (p <= 10 & e_tok == "/")
                {
                    E_nxt();
                    v = v / E_prs(11);
                }
                else if (p <= 10 & e_tok == "mod")
                {
                    E_nxt();
                    v = v % E_prs(11);
                }
                else if (p <= 7 & e_tok == "+")
                {
                    E_nxt();
                    v = v + E_prs(8);
                }
                else if (p <= 7 & e_tok == "-")
                {
                    E_nxt();
                    v = v - E_prs(8);
                }
                else if (p <= 6 & e_tok == "=")
                {
                    E_nxt();

                    // Comparisons give -1 or 0. The right side is parsed at level 7, so "1+1=2"
                    // adds before comparing.
                    btmp = (v == E_prs(7));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else if (p <= 6 & e_tok == "<")
                {
                    E_nxt();

                    btmp = (v < E_prs(7));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else if (p <= 6 & e_tok == ">")
                {
                    E_nxt();

                    btmp = (v > E_prs(7));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                         v = 0;
                    }
                }
                else if (p <= 6 & e_tok == "<>")
                {
                    E_nxt();

                    btmp = (v != E_prs(7));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else if (p <= 6 & e_tok == "<=")
                {
                    E_nxt();

                    btmp = (v <= E_prs(7));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else if (p <= 6 & e_tok == ">=")
                {
                    E_nxt();

                    btmp = (v >= E_prs(7));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else if (p <= 5 & e_tok == "and")
                {
                    E_nxt();

                    // Convert.ToBoolean treats any nonzero value as true. The non-short-circuit &
                    // always runs E_prs, which the parser needs to consume the right operand's
                    // tokens.
                    btmp = (Convert.ToBoolean(v) & Convert.ToBoolean(E_prs(6)));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else if (p <= 4 & e_tok == "or")
                {
                    E_nxt();

                    // The non-short-circuit | is used for the same reason: the right operand must
                    // always be parsed.
                    btmp = (Convert.ToBoolean(v) | Convert.ToBoolean(E_prs(5)));
                    
                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else if (p <= 4 & e_tok == "xor")
                {
                    E_nxt();

                    btmp = (Convert.ToBoolean(v) ^ Convert.ToBoolean(E_prs(5)));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else if (p <= 3 & e_tok == "eqv")
                {
                    E_nxt();

                    // eqv and imp bind loosest, as in Visual Basic: eqv below xor, imp below eqv.
                    btmp = (Convert.ToBoolean(v) == Convert.ToBoolean(E_prs(4)));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else if (p <= 2 & e_tok == "imp")
                {
                    E_nxt();

                    btmp = (!Convert.ToBoolean(v) | Convert.ToBoolean(E_prs(3)));

                    if (btmp)
                    {
                        v = -1;
                    }
                    else
                    {
                        v = 0;
                    }
                }
                else
                    break;
            }
            return v;
       }


        /// <summary>
        /// Calls ABS, SQR
        /// </summary>
        /// <param name="fun">Name of the function.</param>
        /// <param name="arg">Value of the argument.</param>
        /// <returns>Value of the evaluated function.</returns>
        private double E_function(string fun, double arg)
		{
			double retval = 0;
	
			// Function names are case-insensitive. sqr is the square root, and a negative argument
			// gives NaN, which makes EvalString2Bool throw. Any other name sets e_error and
			// returns 0.
			if (fun.ToLower() == "abs")
            {
				retval = Math.Abs(arg);
            }
			else if (fun.ToLower() == "sqr")
			{
                retval = Math.Sqrt(arg);
			}
			else if (!e_error)
			{
				e_error = true;
			}

			return retval;
		}


        /// <summary>
        /// Lexer
        /// </summary>
        private void E_nxt()
		{
			// convert input text string into thw following tokens: id,num and math symbols on their own
			// special case treat < > and = combinations as one token
			// getting next token removes the token from the input string
	
			bool bsplit;
			string ch= "";
			System.Text.ASCIIEncoding enc=new System.Text.ASCIIEncoding();
			e_tok="";
			e_spelling="";

			// position at first character ignoring spaces
			do
			{
				// At the end of input the token is empty, and E_prs treats that as the end of the
				// expression.
				if (e_input.Equals(string.Empty))
				{
					// value should be an empty string
					ch="";
				}
				else
				{
					ch=e_input.Substring(0,1);
					e_input = e_input.Substring(1);
				}
			}
			while(ch==" ");

			if(e_input.Equals(string.Empty) & ch=="")
			{
				e_tok=ch;
			}
			else
			{
				byte[] b=enc.GetBytes(ch.ToLower());

				// test for number
				if(Convert.ToInt32(b[0])>=48 & Convert.ToInt32(b[0])<=57 | Convert.ToInt32(b[0])==46) 
				{
					e_tok="num";
					do
					{
						e_spelling += ch;
                        if (e_input == "")
                        {
                            // ch is already in the spelling, so nothing is put back below.
                            ch = "";
                            break;
                        }
						ch = e_input.Substring(0, 1);
						e_input = e_input.Substring(1);
						b = enc.GetBytes(ch.ToLower());
					}
					while(Convert.ToInt32(b[0])>=48 & Convert.ToInt32(b[0])<=57 | Convert.ToInt32(b[0])==46);
				
					e_input = ch + e_input;
				}

				// test for symbol
				else if(Convert.ToInt32(b[0])>=97 & Convert.ToInt32(b[0])<=122 | Convert.ToInt32(b[0])==95)
				{
					// as we have not addressed the true RAPID logic operators as singles yet
					// we use a hack converting and, or, not to a TRUE token that should become a
					// symbol if not and, or, nor
					e_tok="id";
					do
					{
						e_spelling += ch;
                        if (e_input=="")
                        {
                            ch = "";
                            break;
                        }
						ch = e_input.Substring(0, 1).ToLower();
						e_input = e_input.Substring(1);
						b = enc.GetBytes(ch.ToLower());
	
						// test for alpha - interpolate is too dumb for this one
						bsplit = Convert.ToInt32(b[0])>=97 & Convert.ToInt32(b[0])<=122;
						bsplit = bsplit | Convert.ToInt32(b[0])==95 | Convert.ToInt32(b[0])>=48 & Convert.ToInt32(b[0])<=57;
					}
					while(bsplit);

					e_input = ch + e_input;
				
					// convert reserved words to lower case RAPIDs reserved word tokens
					bsplit=true;

					// Reserved words are matched case-insensitively and become tokens named by the
					// lowercase word. Any other word stays an "id" function name.
					if(
						e_spelling.ToLower() != "and" &&
						e_spelling.ToLower() != "eqv" &&
						e_spelling.ToLower() != "imp" &&
						e_spelling.ToLower() != "mod" &&
						e_spelling.ToLower() != "not" &&
						e_spelling.ToLower() != "or" &&
						e_spelling.ToLower() != "xor" &&
						e_spelling.ToLower() != "true" &&
						e_spelling.ToLower() != "false")
					{
						bsplit=false;
					}
				
					if(bsplit)
					{
						e_tok=e_spelling.ToLower();
					}
				}

				// broad IF then code from BASIC found, one could be more rigorous in testing
				else if(Convert.ToInt32(b[0])==60 | Convert.ToInt32(b[0])==62)
				{
					// '<' or '>' followed by '=' or '>' forms one two-character token such as "<="
					// or "<>".
					e_tok=ch;
					ch = e_input.Substring(0, 1).ToLower();
					b = enc.GetBytes(ch.ToLower());

					if(Convert.ToInt32(b[0])==61 | Convert.ToInt32(b[0])==62) 
					{
						e_tok += ch;
						e_input = e_input.Substring(1);
					}
				}

				// catch the last math symbol
				else 
				{
					// Every other character, including '=', is a one-character token, so "=="
					// gives two '=' tokens.
					e_tok = ch;
				}
			}
			// For symbol tokens the spelling is the token itself.
			if(e_spelling=="") 
			{
				e_spelling = e_tok;
			}

		}

        /// <summary>
        /// Matches token
        /// </summary>
		/// <param name="token">The token to match</param>
        private void E_match(string token)
        {
            // A mismatch throws unless an error is already flagged. In either case the current
            // token is consumed.
            if (!e_error & !(string.Compare(e_tok, token) == 0))
            {
                e_error = true;
                throw new InvalidIdentifierException();
            }
            E_nxt();
        }
    }


    /// <summary>
    /// Exception thrown when an expected token is not found. 
    /// </summary>
    public class InvalidIdentifierException : ApplicationException
    {
        /// <summary>
        /// Constructor for the exception.
        /// </summary>
        public InvalidIdentifierException()
        {
        }
    }
}
