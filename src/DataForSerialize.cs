/*
 * Empty base type accepted and returned by ComplexClassSerializer's methods.
 */
using UnityEngine;

public class DataForSerialize {

	public DataForSerialize()
	{
	}



}
