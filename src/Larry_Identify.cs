/*
 * Splits the drawing into chunks. Every map cell not yet in a chunk starts a new one. A recursive
 * fill adds neighbours, diagonals included, whose rstate is not zero. The whole job runs inside
 * Enter, which then switches to explore, leaving chunks for explore and solve to read. Reset
 * clears the list so the next round rebuilds it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Larry_Identify : LarryState
{
	public class Chunk
	{
		public List<Cubi> members;
		public int explored;
	}

	public List<Chunk> chunks;

	public override void Enter(LarryState _previous)
	{
		if(chunks == null)
		{
			chunks = new List<Chunk>();
		}

		for(int x = 0; x < Game2.instance.currentDrawing.width; x++)
		{
			for(int y = 0; y < Game2.instance.currentDrawing.height; y++)
			{
				Check(Game2.instance.currentDrawing.map[x, y]);
			}
		}

		Larry.instance.ChangeState(Larry.instance.explore);
	}

	public override void Reset()
	{
		chunks = null;
	}

	void Check(Cubi _cubi)
	{
		bool found = false;
		for(int chunksIndex = 0; chunksIndex < chunks.Count && !found; chunksIndex++)
		{
			for(int memberIndex = 0; memberIndex < chunks[chunksIndex].members.Count && !found; memberIndex++)
			{
				if(chunks[chunksIndex].members[memberIndex] == _cubi)
				{
					found = true;
				}
			}
		}

		if(!found)
		{
			BuildChunk(_cubi);
		}
	}

	void BuildChunk(Cubi _cubi)
	{
		Chunk _chunk = new Chunk() { explored = 0, members = new List<Cubi>() };
		CheckCubiChunk(_cubi, _chunk);
		chunks.Add(_chunk);
	}

	/// <summary>
	/// The starting cell is added whatever its rstate, so a cell with rstate 0 becomes a one-member
	/// chunk. The members check stops cells from being visited twice, which ends the recursion.
	/// </summary>
	void CheckCubiChunk(Cubi _cubi, Chunk _chunk)
	{
		
		//Check if in the members already
		for(int memberIndex = 0; memberIndex < _chunk.members.Count; memberIndex++)
		{
			if(_chunk.members[memberIndex] == _cubi)
			{
				return;
			}
		}

		_chunk.members.Add(_cubi);

		//Look around
		for(int neighbourX = Mathf.Clamp(_cubi.x - 1, 0, Game2.instance.currentDrawing.width); neighbourX < Mathf.Clamp(_cubi.x + 2, 0, Game2.instance.currentDrawing.width); neighbourX++)
		{
			for(int neighbourY = Mathf.Clamp(_cubi.y - 1, 0, Game2.instance.currentDrawing.height); neighbourY < Mathf.Clamp(_cubi.y + 2, 0, Game2.instance.currentDrawing.height); neighbourY++)
			{
				if(neighbourX != _cubi.x || neighbourY != _cubi.y)
				{
					Cubi _neighbour = Game2.instance.currentDrawing.map[neighbourX, neighbourY];
					if(_neighbour.rstate != 0)
					{
						CheckCubiChunk(_neighbour, _chunk);
					}
				}
			}
		}
	}
}
