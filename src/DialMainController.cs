/*
 * Groups the digit wheels: sets them from a digit string, toggles whether they take clicks, and
 * compares their readout with a code.
 */
using UnityEngine;

public class DialMainController : MonoBehaviour
{
    public DialController[] dials;
    public void InitAllDials(string Num)
    {
        char[] charNums = Num.ToCharArray();
        for (int i = 0; i < dials.Length; i++)
        {
            // Uses the character at the dial's index; int.Parse throws on a non-digit, and a
            // string shorter than the dial array throws on indexing.
            dials[i].InitNumber(int.Parse(charNums[i].ToString()));
        }
    }

    public void SetDialsCanMove(bool state)
    {
        for (int i = 0; i < dials.Length; i++)
        {
            dials[i].IsCanMove = state;
        }
    }

    public bool IsMatchNum(string Num)
    {
        bool result = false;
        string value = "";
        for (int i = 0; i < dials.Length; i++)
        {
            value += dials[i].value.ToString();
        }
        // Dials showing 3, 0, 7 give "307", which is stored even when it does not match.
        GameController._instance.PassWordNow = value;
        if (value == Num)
        {
            result = true;
        }
        return result;
    }
}
