/*
 * A base class for validation rules. HasConsequtiveCharacters reports whether the given character
 * appears twice in a row: "1..2" gives true for '.', while "1.2" gives false.
 */
namespace Sharelink.Infrastructure.Model.Validation
{
    public abstract class Rule
    {
        protected bool HasConsequtiveCharacters(char[] chars, char character)
        {
            char? prevChar = null;
            var count = 1;
            foreach (var c in chars)
            {
                if (prevChar == c && c == character)
                {
                    count++;
                    if (count >= 2)
                    {
                        return true;
                    }
                }
                else
                {
                    count = 1;
                }

                prevChar = c;
            }

            return false;
        }
    }
}
