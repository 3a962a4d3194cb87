/*
 * Picks where Larry works next. It samples chunks from identify at random and takes one explored
 * at most twice more than the least explored. It then places Larry on a random member and hands
 * that chunk to solve. After a delay it switches to solve.
 */
using UnityEngine;

public class Larry_Explore : LarryState
{
	float timeNext = 0;

	int chunk = -1;

	public override void Enter(LarryState _previous)
	{
		//Pick place in chosen chunk
		//Must pick chunk with least explored to try and balance exploration
		int _chunk = -1;

		int _min = System.Int32.MaxValue;
		for(int i = 0; i < Larry.instance.identify.chunks.Count; i++)
		{
			if(Larry.instance.identify.chunks[i].explored < _min)
			{
				_min = Larry.instance.identify.chunks[i].explored;
				_chunk = i;
			}
		}

		bool forceExit = false;

		System.Collections.Generic.List<Larry_Identify.Chunk> _chunks = new System.Collections.Generic.List<Larry_Identify.Chunk>();
		_chunks.AddRange(Larry.instance.identify.chunks);

		for(int i = 0; i < Larry.instance.identify.chunks.Count && !forceExit; i++)
		{
			int rand = Random.Range(0, _chunks.Count);
			Larry_Identify.Chunk _c = _chunks[rand];
			// A one-member chunk passes only on a roll that rises from 25% at level 0 to always at
			// level 10.
			if(_c.members.Count > 1 || Larry.instance.DoRoll(0.25f, 1.0f))
			{
				if(_min + 2 >= _c.explored)
				{
					_chunk = Larry.instance.identify.chunks.IndexOf(_c);
					Larry.instance.identify.chunks[_chunk].explored++;
					forceExit = true;
				}
			}
			_chunks.RemoveAt(rand);
		}

		Cubi _member = Larry.instance.identify.chunks[_chunk].members[ Random.Range(0, Larry.instance.identify.chunks[_chunk].members.Count )];

		Larry.instance.curX = _member.x;
		Larry.instance.curY = _member.y;

		// The delay shrinks from 1.5 s at level 0 to 0.1 s at level 10; at level 5 it is 0.8 s.
		timeNext = Larry.instance.LerpLevel(1.5f, 0.1f);

		Larry.instance.solve.chunk = Larry.instance.identify.chunks[_chunk];
	}

	public override void Update(float _deltaTime)
	{
		timeNext = timeNext - _deltaTime;

		if(timeNext < 0)
		{
			Larry.instance.ChangeState(Larry.instance.solve);
		}
	}

	public override void Exit(LarryState _next)
	{

	}
}
