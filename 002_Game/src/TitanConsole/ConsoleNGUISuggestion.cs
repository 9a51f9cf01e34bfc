/*
 * Shows the given suggestion text in the label, or hides the whole game object when the text is
 * null or empty.
 */
using UnityEngine;

namespace TitanConsole
{
    public class ConsoleNGUISuggestion: MonoBehaviour
    {
        public UILabel label;

        public void ShowSuggestion(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                label.text = s;
            }
        }
    }
}
