/*
 * Hosts a space colonization system on a GameObject. The system field is serialized by reference,
 * so any concrete subclass can be assigned. EasyButtons exposes Initialize and Simulate1000 as
 * inspector buttons. Update advances the system one step per frame when auto simulation is on.
 */
using EasyButtons;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{
    public class SpaceColonizationBehaviour : MonoBehaviour
    {
        [SerializeReference] private SpaceColonizationSystem _system;
        [SerializeField] private bool _autoSimulate;

        private float _lineWidthPerIteration = 0.1f;

        [Header("Render")]
        [SerializeField] private bool _drawAttractors = true;
        [SerializeField] private bool _drawNodes = true;
        [SerializeField] private bool _drawBranchLines = true;
        [SerializeField] private bool _drawLeafs = true;
        [SerializeField] private Gradient _drawGradient = new Gradient();
        [SerializeField] private float _maxThickness = 8f;
        [SerializeField, Range(1, 50)] private float _thicknessDivider = 10f;

        [Header("Saving")]
        [Tooltip("Define path for saving the asset")]
        [SerializeField] private string _pathToSaveFile = "Assets/SCGraph.asset";

        public List<SCNode> Nodes => _system.Nodes;

        [Button]
        private void Initialize()
        {
            _system?.Initialize();
        }

        [Button]
        private void Simulate1000()
        {
            // Runs all 1000 steps within one call; SimulateStep itself does nothing until
            // Initialize has run.
            if (_system != null)
            {
                for (int i = 0; i < 1000; ++i)
                {
                    _system.SimulateStep();

                }
            }
        }

        private void Update()
        {
            // Does nothing until a system is assigned, like the buttons above.
            if (_system == null || _system.IsInitialized == false)
                return;

            // These are the same guards SimulateStep applies, so an uninitialized or empty system
            // is skipped without calling into it.
            if (_system.Nodes == null || _system.Attractors == null)
                return;

            if (_autoSimulate)
            {
                _system.SimulateStep();
            }
        }
    }
}
