 /*
  * Pairs a MonoBehaviour with one of its methods, as GetMethods collects them.
  */
 using System.Reflection;
using UnityEngine;

public class ComponentEntry  {

	public MonoBehaviour target;
	public MethodInfo method;
}
