/*
 * Connects an NGUI text list and input field to Console. Output lines are appended to the list,
 * and submitted input is evaluated and recorded in history. While the field has focus, the arrow
 * keys browse history and Escape deselects it.
 */
using UnityEngine;

namespace TitanConsole
{
    public class ConsoleNGUI : MonoBehaviour
    {
        public UITextList textList;
        public UIInput input;

        bool clearOnSubmit = true;

        void Awake()
        {
            // This subscribes to a static event, so OnDestroy must unsubscribe or the destroyed
            // component stays referenced.
            Console.OnOutput += OnOutput;
            EventDelegate.Add(input.onChange, this.OnChange);
        }

        void Update()
        {
            // handle history
            if (UICamera.inputHasFocus)
            {
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    input.value = Console.GetPreviousHistory();
                }
                else if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    input.value = Console.GetNextHistory();
                }
                else if (Input.GetKeyDown(KeyCode.Escape))
                {
                    input.isSelected = false;
                }
            }
        }

        void OnDestroy()
        {
            Console.OnOutput -= OnOutput;
            EventDelegate.Remove(input.onChange, this.OnChange);
        }

        void OnEnable()
        {
            // Each time the panel is shown, the field is cleared and history browsing restarts.
            input.value = string.Empty;
            Console.resetHistoryPosition();
        }

        private void OnChange()
        {
        }

        private void OnOutput(string line)
        {
            textList.Add(line);
        }

        public void OnInput()
        {
            string cmd = input.value;
            // Empty input is neither evaluated nor added to history.
            if (string.IsNullOrEmpty(cmd))
                return;

            Console.Eval(cmd);
            Console.AddHistory(cmd);
            if (clearOnSubmit)
            {
                input.value = string.Empty;
            }
        }
    }
}
