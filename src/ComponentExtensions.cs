/*
 * Helpers that walk a GameObject hierarchy and list the public, parameterless void methods of a
 * GameObject's MonoBehaviours. GetMethods builds the ComponentEntry list that GetMethodNames,
 * GetFilterdMethodNames and GetComponentNames turn into name arrays with a selected index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;



public static class ComponentExtensions {

	/// <summary>
	/// Checks the object itself first, then each ancestor up to the root; returns null when none
	/// has a T.
	/// </summary>
	public static T GetComponentInParents<T>(this GameObject gameObject) where T : Component {

		Transform t = gameObject.transform;
		while (t != null) {
			
			T component = t.GetComponent<T>();
			if (component != null) {
				return component;
			}
			
			t = t.parent;
		}
		
		return default(T);
	}

    //UITEST PURPOSE
	public static GameObject [] GetAllChildsAsArray(GameObject transformForSearch)
	{
		List<GameObject> myList = new List<GameObject>();
		
		// Enumerating a Transform yields direct children only, so grandchildren are not included.
		foreach(Transform currentChild in transformForSearch.transform)
		{
			myList.Add(currentChild.gameObject);
		}
		
		return myList.ToArray();
	}

	public static List<GameObject> GetAllChildsAsList(GameObject transformForSearch)
	{
		List<GameObject> myList = new List<GameObject>();

		foreach(Transform currentChild in transformForSearch.transform)
		{
			myList.Add(currentChild.gameObject);
		}
		
		return myList;
	}
	
	public static GameObject FindCHildGameObject(GameObject transformForSearch, string name)
	{
		// Returns the first direct child whose name matches exactly; deeper descendants are not
		// searched.
		foreach(Transform currentChild in transformForSearch.transform)
		{
			if(currentChild.gameObject.name == name)
				return currentChild.gameObject;
		}
		
		return null;
	}
	
	public static void SetAllChildsActive(GameObject transformForSearch, bool active)
	{
		foreach(Transform currentChild in transformForSearch.transform)
		{
			currentChild.gameObject.SetActive(active);
		}
	}








	public static List<ComponentEntry> GetMethods(GameObject target)
	{
		MonoBehaviour[] targetComponents = target.GetComponents<MonoBehaviour>();
		List<ComponentEntry> methodList = new List<ComponentEntry>();

			
		for (int i = 0, j = targetComponents.Length; i < j; i++)
		{
			MonoBehaviour component = targetComponents[i];
			// Skips null entries, such as a component whose script cannot be loaded.
			if (component == null) continue;
				
			foreach (MethodInfo mi in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				// The public instance lookup also returns inherited MonoBehaviour methods, so
				// these two parameterless void ones are excluded by name.
				if (mi.GetParameters().Length == 0
				    && mi.ReturnType == typeof(void) && mi.Name != "StopAllCoroutines" && mi.Name != "CancelInvoke")
				{
					ComponentEntry ce = new ComponentEntry();
					ce.target = component;
					ce.method = mi;

					methodList.Add(ce);
				}
			}
				
		}
		return methodList;
	}
	
	public static string[] GetMethodNames(List<ComponentEntry> list, string choice, out int index)
	{
		index = 0;
			
		string[] names = new string[list.Count + 1];
		// Slot 0 holds the placeholder or current choice, so entries are shifted by one: with two
		// entries the array has length 3 and entry 0 lands in names[1].
		names[0] = string.IsNullOrEmpty(choice) ? "<Choose>" : choice;
			
		for (int i = 0; i < list.Count;)
		{
			ComponentEntry entry = list[i];
				
			string name = entry.target.GetType().ToString();
			int idx = name.LastIndexOf('.');
			// Keeps only the part after the last dot, so Game.Player becomes Player.
			if (idx > 0) name = name.Substring(idx + 1);
				
			string fullName = name + "." + entry.method.Name;
			names[++i] = fullName;
				
			// choice is matched as a bare method name: choice Jump matches Player.Jump; only the
			// first match sets index.
			if (index == 0 && string.Equals(fullName, name + "." + choice)) 
				index = i;
		}
			
		return names;
	}

	public static string[] GetFilterdMethodNames(List<ComponentEntry> list, string choice, string componentFilter, out int index)
	{
		index = 0;
			
		string[] names = new string[list.Count];

		for (int i = 0; i < list.Count; i++)
		{
			ComponentEntry entry = list[i];
				
			string name = entry.target.GetType().ToString();
			int idx = name.LastIndexOf('.');
			if (idx > 0) name = name.Substring(idx + 1);
			// Entries from other components stay null; the array keeps the list's length so
			// indices match list positions.
			if(componentFilter == name)
				names[i] = entry.method.Name;
		}
			
		// No break, so index ends at the last position whose name equals choice.
		for (int i = 0; i < names.Length; i++){
			if(names[i] == choice)
				index = i;	
		}
			
		return names;
	}

	public static string[] GetComponentNames(List<ComponentEntry> list, string componentName, out int idx)
	{
		string[] names = new string[list.Count];
			
		idx = 0;
		for (int i = 0; i < list.Count; i++)
		{
			// Uses the full type name without trimming, and each method entry adds one name, so a
			// component appears once per method; idx is the last match.
			names[i] = list[i].target.GetType().ToString();
			
			if (componentName == names[i]) idx = i;
		}
		
		return names;
	}
}
