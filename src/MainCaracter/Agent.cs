/*
 * Sends the NavMeshAgent to dest's position once at startup.
 */
using UnityEngine;

public class Agent : MonoBehaviour
{
	public Transform dest;

	private void Start()
	{
		GetComponent<NavMeshAgent>().destination = dest.position;
	}

	private void Update()
	{
	}
}
