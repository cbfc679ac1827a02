/*
 * ScriptableObject holding a node list, a form Unity can save as an asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.TheDemo.Scripts.SpaceColonization
{

    public class SCNodeGraphAsset : ScriptableObject
    {
        public List<SCNode> Nodes;
    }
}
