// Helpers for the scene builders: they make GameObjects and set the fields the scripts read, as a
// scene file would.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public static class Build
{
	public static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	public static TMPro.TextMeshProUGUI Label(string name, Transform parent, string text = "")
	{
		var label = Add<TMPro.TextMeshProUGUI>(name, parent);
		label.text = text;
		return label;
	}

	public static UnityEngine.UI.Button Button(string name, Transform parent, UnityAction onClick)
	{
		var button = Add<UnityEngine.UI.Button>(name, parent);
		button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>
	/// Fills the still-empty engine fields of a component with blank placeholders named after the
	/// field: a GameObject field gets an inactive child (a dialog or panel), a component field a child
	/// holding that component, an asset field (Sprite, AudioClip, TextAsset...) a blank asset.
	/// </summary>
	public static T Fill<T>(T owner) where T : Component
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if ((t.IsArray ? t.GetElementType() : t).Assembly != typeof(GameObject).Assembly || f.GetValue(owner) as UnityEngine.Object != null)
				continue;
			string name = f.Name.Length > 1 && f.Name[0] == 'm' && char.IsUpper(f.Name[1]) ? f.Name.Substring(1) : f.Name;
			if (t == typeof(GameObject))
				f.SetValue(owner, Obj(name, owner.transform, false));
			else if (typeof(Component).IsAssignableFrom(t))
				f.SetValue(owner, Obj(name, owner.transform).AddComponent(t));
			else if (t.IsArray && f.GetValue(owner) == null)
				f.SetValue(owner, Array.CreateInstance(t.GetElementType(), 0));
			else if (typeof(UnityEngine.Object).IsAssignableFrom(t))
			{
				var asset = (UnityEngine.Object)Activator.CreateInstance(t, true);
				asset.name = name;
				f.SetValue(owner, asset);
			}
		}
		return owner;
	}
}
