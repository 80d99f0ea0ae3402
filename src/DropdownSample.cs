/*
 * On button click, writes both dropdowns' current indices to the label, or an error message when
 * the placeholder dropdown's value is below zero.
 */
using UnityEngine;
using TMPro;

    public class DropdownSample : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI text = null;

        [SerializeField]
        private TMP_Dropdown dropdownWithoutPlaceholder = null;

        [SerializeField]
        private TMP_Dropdown dropdownWithPlaceholder = null;

        public void OnButtonClick()
        {
            text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value.ToString() + " - " +
                dropdownWithPlaceholder.value.ToString() : "Error: Please make a selection";
        }
    }
