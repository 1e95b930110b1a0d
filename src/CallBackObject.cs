/*
 * Bundles a receiver object, a method name and an optional argument, which defaults to null.
 */
using UnityEngine;

public class CallBackObject {
	public string methodName;
	public GameObject recieverObject;
	public object parameter;
	public CallBackObject(GameObject recieverObject, string methodName, object parameter = null)
	{
		this.methodName = methodName;
		this.recieverObject = recieverObject;
		this.parameter = parameter;
	}
}
