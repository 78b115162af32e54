// Stand-in for the uNature asset (uNature.Core.Pooling.PoolItem), written from LBIntegration's calls:
// the static property PoolTypes.
using System;
using System.Linq;
using UnityEngine;

namespace uNature.Core.Pooling
{
    /// <summary>
    /// An item of a pool
    /// </summary>
    public class PoolItem : MonoBehaviour
    {
        /// <summary>
        /// The pool item types: the classes of the loaded assemblies that derive from PoolItem
        /// </summary>
        public static Type[] PoolTypes
        {
            get { return AppDomain.CurrentDomain.GetAssemblies().SelectMany(assembly => assembly.GetTypes()).Where(type => type.IsSubclassOf(typeof(PoolItem))).ToArray(); }
        }
    }
}
