// Stand-in for Unity (UnityEngine): the editor stand-in reads the engine stand-in's internals
// (prefab reader, tag manager, execution order, GUI answers).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("UnityEditor")]
