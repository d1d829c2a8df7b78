// Stand-in for Unity's serialization: Instantiate's deep clone of a hierarchy and the editor's serialized references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace UnityStandIn
{
	public static partial class Engine
	{
		static readonly Assembly s_Unity = typeof(GameObject).Assembly;

		internal static UnityEngine.Object Clone(UnityEngine.Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				var copy = original.ShallowClone();
				copy.m_Destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<UnityEngine.Object, UnityEngine.Object>(ReferenceEqualityComparer.Instance);
			s_Building++;
			GameObject root;
			try
			{
				root = CloneTree(src, map);
				foreach (var pair in new List<KeyValuePair<UnityEngine.Object, UnityEngine.Object>>(map))
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
				root.name = src.name + "(Clone)";
				Transform rt = root.transform, st = src.transform;
				if (parent == null || worldStays) { rt.localPosition = st.position; rt.localRotation = st.rotation; rt.localScale = st.lossyScale; }
				if (parent != null) rt.SetParent(parent, worldStays);
				if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
			}
			finally { s_Building--; }
			if (s_Building == 0) ActivateTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
		{
			var dst = new GameObject(src.name);
			dst.m_ActiveSelf = src.m_ActiveSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			if (src.transform is RectTransform srt) EnsureRectTransform(dst).CopyRect(srt);
			dst.transform.CopyLocal(src.transform);
			map[src.transform] = dst.transform;
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_GameObject = dst;
				dst.m_Components.Add(nc);
				if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				if (nc is MonoBehaviour mb) RegisterBehaviour(mb);
				map[c] = nc;
			}
			foreach (var ch in src.transform.m_Children)
			{
				var d = CloneTree(ch.m_GameObject, map);
				d.transform.SetParent(dst.transform, false);
			}
			return dst;
		}

		// The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized].
		static readonly Dictionary<(Type, bool), FieldInfo[]> s_Fields = new Dictionary<(Type, bool), FieldInfo[]>();
		static FieldInfo[] SerializedFields(Type type, bool gameOnly)
		{
			if (!s_Fields.TryGetValue((type, gameOnly), out var fields)) s_Fields[(type, gameOnly)] = fields = new List<FieldInfo>(FindSerializedFields(type, gameOnly)).ToArray();
			return fields;
		}
		static IEnumerable<FieldInfo> FindSerializedFields(Type type, bool gameOnly)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				if (gameOnly && t.Assembly == s_Unity) yield break;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
						yield return f;
			}
		}

		static bool IsSerializable(Type t)
		{
			// Unity does not serialize nested containers such as jagged arrays or lists of lists,
			// but this check accepts them recursively, so a field like int[][] or List<List<int>>
			// is still copied by Clone here.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(UnityEngine.Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
			// Any type marked [Serializable] from outside UnityEngine passes this check,
			// Dictionary included, although Unity does not serialize dictionaries.
			return t.Assembly == s_Unity || t.IsSerializable;
		}

		static void CopyFields(object src, object dst, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth = 0)
		{
			foreach (var f in SerializedFields(src.GetType(), false))
			{
				object v = f.GetValue(src);
				if (v is UnityEventBase ev)
				{
					var copy = f.GetValue(dst) as UnityEventBase;
					if (copy == null || copy == ev) f.SetValue(dst, copy = (UnityEventBase)Activator.CreateInstance(v.GetType(), true));
					copy.CopyPersistent(ev, o => o != null && map.TryGetValue(o, out var mapped) ? mapped : o);
					continue;
				}
				f.SetValue(dst, CopyValue(v, map, depth));
			}
		}

		static object CopyValue(object v, Dictionary<UnityEngine.Object, UnityEngine.Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is UnityEngine.Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			if (v is Array a)
			{
				var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return na;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in list) nl.Add(CopyValue(e, map, depth));
				return nl;
			}
			if (v.GetType().IsValueType || depth >= 7) return v;
			object copy;
			try { copy = Activator.CreateInstance(v.GetType(), true); }
			catch (MissingMethodException) { return v; }
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		// The editor's references that a scene or prefab would have set, filled with blank objects of their type.
		static void FillFields(MonoBehaviour mb)
		{
			foreach (var f in SerializedFields(mb.GetType(), true))
			{
				Type t = f.FieldType;
				object v = f.GetValue(mb);
				if (v is UnityEngine.Object uo ? (object)uo != null : v != null) continue;
				if (t == typeof(string)) f.SetValue(mb, "");
				else if (t.IsArray) f.SetValue(mb, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType) f.SetValue(mb, Activator.CreateInstance(t));
				else if (t.Assembly != s_Unity || t.IsAbstract) continue;
				else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
				{
					if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
					// Unity leaves an unassigned reference field null, but here each GameObject or
					// concrete Component field gets a new child GameObject named after the field,
					// parented under this behaviour. The field then gets that child, its Transform
					// or a component added to it.
					var child = new GameObject(f.Name);
					child.transform.SetParent(mb.transform, false);
					if (t == typeof(GameObject)) f.SetValue(mb, child);
					else if (t == typeof(Transform)) f.SetValue(mb, child.transform);
					else f.SetValue(mb, AddComponent(child, t));
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				{
					var o = (UnityEngine.Object)Activator.CreateInstance(t);
					o.name = f.Name;
					f.SetValue(mb, o);
				}
				else if (t == typeof(AnimationCurve))
					f.SetValue(mb, AnimationCurve.Linear(0f, 0f, 1f, 1f));
			}
		}
	}
}
