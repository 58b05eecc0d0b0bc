/*
 * A lazily created plain singleton that reads the current EventSystem. The keyboard counts as up
 * only while the selected object carries a TMP_InputField, and Hide clears the selection.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    // The on-screen keyboard: it is up while a text input field is selected; Hide deselects it.
    public class TextInputManager
    {
        private static TextInputManager instance;

        public static TextInputManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TextInputManager();
                }
                return instance;
            }
        }

        public bool keyboardIsActive
        {
            get
            {
                // With no EventSystem nothing is selected, so the keyboard reads as down.
                var selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
                return selected != null && selected.GetComponent<TMP_InputField>() != null;
            }
        }

        public void Hide()
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
