// Stand-in for Unity (UnityEngine): reads the subset of Unity's YAML prefab form that the
// plug-in's prefabs hold: GameObjects (name, layer, active), their Transforms (parent, position,
// scale) and their components, built-in ones by class id and scripts by m_EditorClassIdentifier
// ("Assembly::Namespace.Class"). The result is an asset: it is in no scene and gets no messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    internal static class Prefab
    {
        private static readonly Dictionary<int, Type> _theBuiltIns = new Dictionary<int, Type>
        {
            { 4, typeof(Transform) }, { 23, typeof(MeshRenderer) }, { 33, typeof(MeshFilter) }, { 54, typeof(Rigidbody) },
            { 64, typeof(MeshCollider) }, { 65, typeof(BoxCollider) }, { 82, typeof(AudioSource) }, { 224, typeof(RectTransform) }
        };

        private class Document
        {
            internal int nClassID;
            internal string sFileID;
            internal readonly Dictionary<string, string> theValues = new Dictionary<string, string>();
            internal readonly List<string> theComponents = new List<string>();
            internal string this[string sKey] => theValues.TryGetValue(sKey, out string s) ? s : null;
        }

        internal static GameObject Load(string sFile)
        {
            List<Document> theDocs = Parse(File.ReadAllLines(sFile));
            Dictionary<string, Document> theByID = theDocs.ToDictionary(d => d.sFileID);
            Dictionary<string, GameObject> theObjects = new Dictionary<string, GameObject>();

            foreach (Document d in theDocs.Where(d => d.nClassID == 1))
            {
                bool bRect = d.theComponents.Any(c => theByID.TryGetValue(c, out Document theC) && theC.nClassID == 224);
                GameObject theGO = new GameObject(d["m_Name"] ?? "", true, bRect ? typeof(RectTransform) : typeof(Transform))
                {
                    layer = int.Parse(d["m_Layer"] ?? "0", CultureInfo.InvariantCulture)
                };
                theGO._bActiveSelf = (d["m_IsActive"] ?? "1") != "0";
                theObjects[d.sFileID] = theGO;
            }

            GameObject theRoot = null;
            foreach (Document d in theDocs.Where(d => d.nClassID == 1))
            {
                GameObject theGO = theObjects[d.sFileID];
                foreach (string sComponent in d.theComponents)
                {
                    if (!theByID.TryGetValue(sComponent, out Document c)) continue;
                    if (c.nClassID == 4 || c.nClassID == 224)
                    {
                        Transform t = theGO.transform;
                        // Only position and scale are read; m_LocalRotation is not, so every
                        // loaded object starts unrotated, unlike Unity, which restores the saved
                        // rotation.
                        t.localPosition = Vector(c["m_LocalPosition"], Vector3.zero);
                        t.localScale = Vector(c["m_LocalScale"], Vector3.one);
                        string sFather = FileID(c["m_Father"]);
                        Document theFather = sFather == null ? null : theByID.GetValueOrDefault(sFather);
                        string sParentGO = theFather == null ? null : FileID(theFather["m_GameObject"]);
                        if (sParentGO != null && theObjects.TryGetValue(sParentGO, out GameObject theParent))
                        {
                            t._theParent = theParent.transform;
                            theParent.transform._theChildren.Add(t);
                        }
                        else theRoot = theGO;
                        continue;
                    }
                    Type theType = c.nClassID == 114 ? ScriptType(c["m_EditorClassIdentifier"]) : _theBuiltIns.GetValueOrDefault(c.nClassID);
                    if (theType == null)
                    {
                        Debug.LogWarning("The referenced script on this Behaviour (Game Object '" + theGO.name + "') is missing!");
                        continue;
                    }
                    // A second component of a type already on the object is dropped, whereas Unity
                    // keeps several components of one type on an object.
                    if (theGO._theComponents.Any(x => x.GetType() == theType)) continue;
                    // Of the component's saved fields only m_Enabled and m_Mesh are applied;
                    // script fields keep their code defaults, while Unity restores every
                    // serialized value.
                    Component theComponent = theGO.AddComponent(theType);
                    if (theComponent is Behaviour b && c["m_Enabled"] == "0") b.enabled = false;
                    Mesh theMesh = BuiltInMesh(FileID(c["m_Mesh"]));
                    if (theComponent is MeshFilter theFilter) theFilter.sharedMesh = theMesh;
                    if (theComponent is MeshCollider theCollider && theMesh != null) theCollider.sharedMesh = theMesh;
                }
            }
            return theRoot;
        }

        // Unity's built-in meshes, by file id: the quad (10210) and the cube (10202).
        private static readonly Dictionary<string, Mesh> _theBuiltInMeshes = new Dictionary<string, Mesh>();

        /// <summary>
        /// Only the built-in quad and cube are known; any other mesh reference, including the
        /// project's own mesh assets, gives null, where Unity would load that mesh.
        /// </summary>
        private static Mesh BuiltInMesh(string sFileID)
        {
            if (sFileID == null) return null;
            if (_theBuiltInMeshes.TryGetValue(sFileID, out Mesh theMesh)) return theMesh;
            theMesh = new Mesh();
            if (sFileID == "10210")
            {
                theMesh.name = "Quad";
                theMesh.vertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
                theMesh.triangles = new[] { 0, 3, 1, 3, 0, 2 };
            }
            else if (sFileID == "10202")
            {
                theMesh.name = "Cube";
                theMesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)).ToArray();
                theMesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
            }
            else return null;
            theMesh.RecalculateNormals();
            theMesh._bIsFileAsset = true;
            return _theBuiltInMeshes[sFileID] = theMesh;
        }

        private static List<Document> Parse(string[] theLines)
        {
            List<Document> theDocs = new List<Document>();
            Document theDoc = null;
            string sList = null;
            foreach (string sLine in theLines)
            {
                Match m = Regex.Match(sLine, @"^--- !u!(\d+) &(-?\d+)");
                if (m.Success)
                {
                    theDoc = new Document { nClassID = int.Parse(m.Groups[1].Value), sFileID = m.Groups[2].Value };
                    theDocs.Add(theDoc);
                    continue;
                }
                if (theDoc == null || !sLine.StartsWith("  ")) continue;
                string s = sLine.Trim();
                if (s.StartsWith("- "))
                {
                    if (sList == "m_Component") theDoc.theComponents.Add(FileID(s.Substring(2)));
                    continue;
                }
                int nColon = s.IndexOf(':');
                if (nColon < 0) continue;
                string sKey = s.Substring(0, nColon), sValue = s.Substring(nColon + 1).Trim();
                theDoc.theValues[sKey] = sValue;
                sList = sValue.Length == 0 ? sKey : null;
            }
            return theDocs;
        }

        private static string FileID(string s)
        {
            Match m = s == null ? Match.Empty : Regex.Match(s, @"fileID:\s*(-?\d+)");
            return m.Success && m.Groups[1].Value != "0" ? m.Groups[1].Value : null;
        }

        private static Vector3 Vector(string s, Vector3 theDefault)
        {
            if (s == null) return theDefault;
            float Get(string sAxis)
            {
                Match m = Regex.Match(s, sAxis + @":\s*(-?[0-9.eE+-]+)");
                return m.Success ? float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0f;
            }
            return new Vector3(Get("x"), Get("y"), Get("z"));
        }

        private static Type ScriptType(string sIdentifier)
        {
            if (string.IsNullOrEmpty(sIdentifier)) return null;
            string[] s = sIdentifier.Split(new[] { "::" }, StringSplitOptions.None);
            string sAssembly = s.Length == 2 ? s[0] : null, sType = s[s.Length - 1];
            Assembly theAssembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == sAssembly);
            if (theAssembly == null && sAssembly != null)
            {
                try { theAssembly = Assembly.Load(sAssembly); } catch (IOException) { }
            }
            return theAssembly?.GetType(sType) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(sType)).FirstOrDefault(t => t != null);
        }
    }
}
