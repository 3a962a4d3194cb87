/*
 * Empty virtual hooks that Larry's states override: entry, per-frame update, exit and reset.
 */
using UnityEngine;

public class LarryState
{
	public virtual void Enter(LarryState _previous)
	{

	}

	public virtual void Update(float _deltaTime)
	{
		
	}

	public virtual void Exit(LarryState _next)
	{

	}

	public virtual void Reset()
	{

	}
}
