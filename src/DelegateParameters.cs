/*
 * Abstract base holding one Unity object, param, for subclasses.
 */
using UnityEngine;

public abstract class DelegateParameters
{
	public Object param;

	protected DelegateParameters ()
	{
	}
}
