// Stand-in for Unity's UnityEngine.Object: names, instance ids, Unity's null semantics, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_NextId;
		int m_InstanceID = --s_NextId;
		string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get { return this is Component c ? ((Object)c.gameObject).m_Name : m_Name; }
			set { if (this is Component c) ((Object)c.gameObject).m_Name = value; else m_Name = value; }
		}
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() => m_InstanceID;
		public override int GetHashCode() => m_InstanceID;
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return CompareBaseObjects(this, (Object)other);
		}

		// A destroyed object compares equal to null, as in Unity.
		static bool CompareBaseObjects(Object a, Object b)
		{
			bool an = (object)a == null, bn = (object)b == null;
			if (an && bn) return true;
			if (bn) return a.m_Destroyed;
			if (an) return b.m_Destroyed;
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
		public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
		public static implicit operator bool(Object exists) => !CompareBaseObjects(exists, null);

		internal Object ShallowClone() { var c = (Object)MemberwiseClone(); c.m_InstanceID = --s_NextId; return c; }

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if ((object)obj != null) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		/// <summary>
		/// The allowDestroyingAssets flag is ignored in this stub, while Unity refuses to destroy
		/// an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => Engine.DestroyNow(obj);
		public static void DestroyObject(Object obj) => Destroy(obj, 0f);
		public static void DestroyObject(Object obj, float t) => Destroy(obj, t);
		public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

		public static Object Instantiate(Object original) => Engine.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Engine.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Engine.Clone(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, true, position, rotation);

		public static Object FindObjectOfType(Type type) { var all = Engine.FindLive(type, true); return all.Count > 0 ? all[0] : null; }
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object[] FindObjectsOfType(Type type) => Engine.FindLive(type, false).ToArray();
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindLive(typeof(T), false).ConvertAll(o => (T)o).ToArray();
	}
}
