/*
 * Flips tiles for Larry one step at a time. Each time the timer runs out, Solve compares the
 * current map cell with the target cell in input[0]. If their rstate differs, it clicks the
 * matching instance in reflex_quad[0] through MDown. When the cell matches, Move steps to an
 * unmatched neighbour, or else to any unmatched member of the chunk set by explore. When none
 * remain, it returns to explore. Sometimes the target is a random neighbour instead, so Larry can
 * flip a tile the drawing does not need.
 */
using UnityEngine;

public class Larry_Solve : LarryState
{
	float time = 0;
	bool symMode = false;

	public Larry_Identify.Chunk chunk;

	public override void Enter(LarryState _previous)
	{
		// Zero makes the first Solve run on the first Update after entering.
		time = 0;
	}

	public override void Update(float _deltaTime)
	{
		time = time - _deltaTime;

		if(time < 0)
		{
			Solve();
		}
	}

	void Solve()
	{
		//Apply new state correct state
		//Move if correct state
		Cubi _cItt = Game2.instance.currentDrawing.map[Larry.instance.curX, Larry.instance.curY];
		Cubi _cGoal = Game2.instance.currentDrawing.input[0][Larry.instance.curX, Larry.instance.curY];

		// The mistake chance falls from 10% at level 0 to none at level 10; at level 5 it is 5%.
		if(Larry.instance.DoRoll(0.1f, 0.0f))
		{
			_cGoal = GetRandomAround();
		}

		//Retrieve corresponding material cube
		CubiInstance _iItt = null;
		CubiInstance _iFin = null;
		for(int i = 0; i < Game2.instance.model_quad.instances.Count; i++)
		{
			if(Game2.instance.model_quad.instances[i].original == _cItt)
			{
				_iItt = Game2.instance.model_quad.instances[i];
				break;
			}
		}
		for(int i = 0; i < Game2.instance.reflex_quad[0].instances.Count; i++)
		{
			if(Game2.instance.reflex_quad[0].instances[i].original == _cItt)
			{
				_iFin = Game2.instance.reflex_quad[0].instances[i];
				break;
			}
		}

		if(_cGoal.rstate != _cItt.rstate)
		{
			_iFin.MDown();
		}

		// The wait before the next step is a random 0.5 to 1.5 s at level 0, narrowing toward 0.2
		// s at level 10; at level 5 with a roll of 1.0 it is 0.6 s.
		time = Larry.instance.LerpLevel(Random.Range(0.5f, 1.5f), 0.2f);

		if(_cGoal.rstate == _cItt.rstate)
		{
			Move();
		}
	}

	void Move()
	{
		Cubi _cItt = Game2.instance.currentDrawing.map[Larry.instance.curX, Larry.instance.curY];

		//Look for any potential next moves
		Cubi _cNext = null;

		bool foundNext = false;

		// The loop keeps the last unmatched neighbour it finds, scanning x then y, so the highest
		// coordinates win ties.
		for(int neighbourX = Mathf.Clamp(_cItt.x - 1, 0, Game2.instance.currentDrawing.width); neighbourX < Mathf.Clamp(_cItt.x + 2, 0, Game2.instance.currentDrawing.width); neighbourX++)
		{
			for(int neighbourY = Mathf.Clamp(_cItt.y - 1, 0, Game2.instance.currentDrawing.height); neighbourY < Mathf.Clamp(_cItt.y + 2, 0, Game2.instance.currentDrawing.height); neighbourY++)
			{
				if(neighbourX != _cItt.x || neighbourY != _cItt.y)
				{
					if(Game2.instance.currentDrawing.map[neighbourX, neighbourY].rstate != Game2.instance.currentDrawing.input[0][neighbourX, neighbourY].rstate)
					{
						_cNext = Game2.instance.currentDrawing.map[neighbourX, neighbourY];
						foundNext = true;
					}
				}
			}
		}

		//Failed to find a good boi, go up consecutively
		if(!foundNext)
		{
			// The fallback scans the whole chunk and likewise keeps the last unmatched member.
			for(int i = 0; i < chunk.members.Count; i++)
			{
				int neighbourX = chunk.members[i].x;
				int neighbourY = chunk.members[i].y;

				if(neighbourX != _cItt.x || neighbourY != _cItt.y)
				{
					if(Game2.instance.currentDrawing.map[neighbourX, neighbourY].rstate != Game2.instance.currentDrawing.input[0][neighbourX, neighbourY].rstate)
					{
						_cNext = Game2.instance.currentDrawing.map[neighbourX, neighbourY];
						foundNext = true;
					}
				}
			}
		}

		if(!foundNext)
		{
			Larry.instance.ChangeState(Larry.instance.explore);
		}
		else
		{
			Larry.instance.curX = _cNext.x;
			Larry.instance.curY = _cNext.y;
		}
	}

	Cubi GetRandomAround()
	{
		System.Collections.Generic.List<Cubi> _retain = new System.Collections.Generic.List<Cubi>();
		Cubi _itt = Game2.instance.currentDrawing.input[0][Larry.instance.curX, Larry.instance.curY];
		for(int neighbourX = Mathf.Clamp(_itt.x - 1, 0, Game2.instance.currentDrawing.width); neighbourX < Mathf.Clamp(_itt.x + 2, 0, Game2.instance.currentDrawing.width); neighbourX++)
		{
			for(int neighbourY = Mathf.Clamp(_itt.y - 1, 0, Game2.instance.currentDrawing.height); neighbourY < Mathf.Clamp(_itt.y + 2, 0, Game2.instance.currentDrawing.height); neighbourY++)
			{
				if(neighbourX != _itt.x || neighbourY != _itt.y)
				{
					_retain.Add(Game2.instance.currentDrawing.input[0][neighbourX, neighbourY]);
				}
			}
		}
		// The list holds three neighbours at a corner, five on an edge and eight inside the board.
		return _retain[Random.Range(0, _retain.Count)];
	}
}
