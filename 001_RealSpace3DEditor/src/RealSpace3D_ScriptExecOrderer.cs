/*
 * Whenever the editor loads scripts, this static constructor gives five RealSpace3D component
 * scripts fixed execution orders. The audio listener runs first, then the virtual room, audio
 * sources, spatial parameters and occluders. Each script is matched by its class name.
 */
using UnityEngine;
using UnityEditor;

namespace RealSpace3DEditor
{
	[InitializeOnLoad]
	public class RealSpace3D_ScriptExecOrderer : Editor
	{
		static RealSpace3D_ScriptExecOrderer()
		{
			string AL_name = typeof(RealSpace3D.RealSpace3D_AudioListener).Name;
			string RS3DVR_name = typeof(RealSpace3D.RealSpace3D_VirtualRoom).Name;
			string AS_name = typeof(RealSpace3D.RealSpace3D_AudioSource).Name;
			string SS_name = typeof(RealSpace3D.RealSpace3D_AudioSource_SpatialParameters).Name;
			string RS3DO_name = typeof(RealSpace3D.RealSpace3D_Occluder).Name;
			foreach (var me in MonoImporter.GetAllRuntimeMonoScripts())
			{
				// A lower order runs earlier. The values from -900 to -500 place this chain before
				// scripts left at 0. The inequality check skips rewriting orders that already
				// match.
				if (me.name == AL_name && MonoImporter.GetExecutionOrder(me) != -900)
				{
					MonoImporter.SetExecutionOrder(me, -900);
				}
				if (me.name == RS3DVR_name && MonoImporter.GetExecutionOrder(me) != -800)
				{
					MonoImporter.SetExecutionOrder(me, -800);
				}
				if (me.name == AS_name && MonoImporter.GetExecutionOrder(me) != -700)
				{
					MonoImporter.SetExecutionOrder(me, -700);
				}
				if (me.name == SS_name && MonoImporter.GetExecutionOrder(me) != -600)
				{
					MonoImporter.SetExecutionOrder(me, -600);
				}
				if (me.name == RS3DO_name && MonoImporter.GetExecutionOrder(me) != -500)
				{
					MonoImporter.SetExecutionOrder(me, -500);
				}
			}
		}
	}
}
