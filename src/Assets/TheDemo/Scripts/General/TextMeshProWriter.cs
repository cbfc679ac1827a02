/*
 * Types a string into a TextMeshPro label one character per interval until the whole string is
 * shown.
 */
using TMPro;
using UnityEngine;

namespace Assets.TheDemo.Scripts.General
{
    public class TextMeshProWriter : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _textMesh;
        [SerializeField] private float _addInterval = 1f;
        [SerializeField] private string _fullString;

        private float _timeSinceLastAdd;
        private int _prevIndexAdded = -1;

        private void Update()
        {
            // Starting at -1, the index reaches Length - 1 after the last character; an empty
            // string stops at once.
            if(_prevIndexAdded >= _fullString.Length - 1)
                return;

            _timeSinceLastAdd += Time.deltaTime;
            if(_timeSinceLastAdd >= _addInterval)
            {
                // Subtracting keeps leftover time: a 0.25 s frame with a 0.1 s interval adds one
                // character and carries 0.15 s.
                _timeSinceLastAdd -= _addInterval;
                _prevIndexAdded++;
                _textMesh.text += _fullString[_prevIndexAdded].ToString();
            }
        }
    }
}
