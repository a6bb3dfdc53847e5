using UnityEngine;

namespace TMPro
{
	[System.Serializable]
	public class TMP_PhoneNumberValidator : TMP_InputValidator
	{
		public override char Validate(ref string text, ref int pos, char ch)
		{
			Debug.Log("Trying to validate...");

			// Check if character is not a number
			if (ch < 0x30 || ch > 0x39) // 0-9 
			{
				return (char)0;
			}
			// The loop stops at j equal to the current length, so only that case appends, and pos
			// ends at that case's value. Typing 1 into empty text gives "(1" with pos 2.
			for (int i = text.Length, j = 0; j < i + 1; j++)
			{
				switch (j)
				{
					case 0: if (j == i) text += "(" + ch; pos = 2; break; // Insert ch+"(" & advancePos will be ( "(" + ch)
					case 1: if (j == i) text += ch; pos = 2; break; // Append ch & advancePos will check next enum until j = i
					case 2: if (j == i) text += ch; pos = 3; break;
					case 3: if (j == i) text = text + ch + ") "; pos = 6; break; // Insert ch + ")" & advancePos will check next enum until j = i
					case 4: if (j == i) text = text + ") " + ch; pos = 7; break;
					case 5: if (j == i) text = text + " " + ch; pos = 7; break;
					case 6: if (j == i) text += ch; pos = 7; break;
					case 7: if (j == i) text += ch; pos = 8; break;
					case 8: if (j == i) text = text + ch + "-"; pos = 10; break;
					case 9: if (j == i) text = text + "-" + ch; pos = 11; break;
					case 10: if (j == i) text += ch; pos = 11; break;
					case 11: if (j == i) text += ch; pos = 12; break;
					case 12: if (j == i) text += ch; pos = 13; break;
					case 13: if (j == i) text += ch; pos = 14; break;
				}
			}
			return ch;
		}
	}
}
