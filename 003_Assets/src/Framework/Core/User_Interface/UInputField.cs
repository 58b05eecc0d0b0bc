using TMPro;
using UnityEngine;

namespace UI
{
    // A text field control; Input is its TextMeshPro input field.
    [RequireComponent(typeof(TMP_InputField))]
    public class UInputField : MonoBehaviour
    {
        public TMP_InputField Input
        {
            get { return GetComponent<TMP_InputField>(); }
        }
    }
}
