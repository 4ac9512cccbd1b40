using System;
using UnityEngine;

public class ClusterClick : MonoBehaviour
{
	public void OnSelection() => throw new NotImplementedException();
}
