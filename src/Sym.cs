/*
 * Describes one board slot in a multi-board layout: a Display kind, whose board count
 * BoardsInDisplay gives, a Position within it, and an orientation flag for layouts that can lie
 * either way. sizeH and sizeV give the layout's extent in boards, and the boolean properties
 * classify the current position against that grid. GetAll builds one Sym per slot by copying this
 * one through Derivate. The array and copy constructors pick a position from the candidates with
 * ChooseNew, which mirrors Left and Right when the lefty option is on.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sym
{
	public enum Display{ Simple, Line, Quad, Cross, Sudoku, Brick }
	public Display symmetry;
	public enum Position{ Center, Up, Down, Left, Right, UpLeft, UpRight, DownLeft, DownRight }
	public Position pposition; //предыдущая позиция
	public Position position;
	/// <summary>
	/// Candidates for ChooseNew; the single-position constructor stores only its own position and
	/// never calls ChooseNew.
	/// </summary>
	public List<Position> possiblePositions;
	public bool isVertical;

	public Sym ( Position _pos, Display _symmetry, bool _vertical = true )
	{
		symmetry = _symmetry;
		position = _pos;

		possiblePositions = new List<Position>();
		possiblePositions.Add( _pos );
		isVertical = GetVertical( symmetry, position, _vertical );
	}

	public Sym ( Position[] _pos, Display _symmetry, bool _vertical = true )
	{
		isVertical = _vertical;
		symmetry = _symmetry;

		possiblePositions = new List<Position>();
		possiblePositions.AddRange( _pos );

		// ChooseNew sets position and recomputes isVertical, so _vertical only acts as the
		// preference for positions that fit both orientations.
		ChooseNew();
	}

	public Sym ( Sym _template )
	{
		symmetry = _template.symmetry;

		possiblePositions = new List<Position>();
		possiblePositions.AddRange( _template.possiblePositions );

		// isVertical is not copied here, so ChooseNew starts from false; Derivate then overwrites
		// position and isVertical.
		ChooseNew();
	}

	public static bool SquareSym( Display _symmetry )
	{
		return _symmetry == Display.Cross || _symmetry == Display.Quad || _symmetry == Display.Sudoku;
	}

	/// <summary>
	/// Square layouts count as both vertical and horizontal.
	/// </summary>
	bool square { get{ return SquareSym( symmetry ); } set{} }

	public bool vertical { get { 
			if ( square ) return true; else 
				return isVertical;
	} set{} }

	public bool horizontal { get { 
			if ( square ) return true; else 
				return !isVertical;
	} set{} }

	/// <summary>
	/// Width in boards. Example: Line with isVertical false is horizontal, so r = 3; Simple with
	/// isVertical true is not horizontal, so r stays 1.
	/// </summary>
	public int sizeH { get {

			int r = 1;
			if ( horizontal )
			{
				if ( symmetry == Display.Simple ) r = 2;
				if ( symmetry == Display.Line ) r = 3;
			}
			// Brick and the square layouts override the orientation branch above.
			if ( symmetry == Display.Brick ) r = vertical ? 2 : 3;
            if ( symmetry == Display.Quad) r = 2;
            else if (symmetry == Display.Cross || symmetry == Display.Sudoku) r = 3;
			return r;

	} set{} }

	public int sizeV { get {

			int r = 1;
			if ( vertical )
			{
				if ( symmetry == Display.Simple ) r = 2;
				if ( symmetry == Display.Line ) r = 3;
			}

			if ( symmetry == Display.Brick ) r = vertical ? 3 : 2;
            if (symmetry == Display.Quad) r = 2;
            else if (symmetry == Display.Cross || symmetry == Display.Sudoku) r = 3;

            return r;

	} set{} }

	/// <summary>
	/// For Cross, Sudoku, Line and Brick any position off the middle column counts; for Simple and
	/// Quad only the right-hand column does.
	/// </summary>
	public bool symHoriz { get
	{
			bool r = false;
			if ( symmetry == Display.Cross || symmetry == Display.Sudoku || symmetry == Display.Line || symmetry == Display.Brick  )
			{
				if ( position == Position.Left || 
					position == Position.Right || 
					position == Position.DownLeft ||
					position == Position.DownRight || 
					position == Position.UpLeft || 
					position == Position.UpRight ) r = true;
			} else
			{
				if ( position == Position.Right || position == Position.DownRight || position == Position.UpRight ) r = true;
			}
			return r;
	} set{} }

	public bool symVert { get
		{
			bool r = false;
			if ( symmetry == Display.Cross || symmetry == Display.Sudoku || symmetry == Display.Line  || symmetry == Display.Brick  )
			{
				if ( position == Position.Up || 
					position == Position.Down || 
					position == Position.DownLeft ||
					position == Position.DownRight || 
					position == Position.UpLeft || 
					position == Position.UpRight ) r = true;
			} else
			{
				if ( position == Position.Down || position == Position.DownRight || position == Position.DownLeft ) r = true;
			}
			return r;
		} set{} }

	public bool centerHoriz
	{ get{
			bool r = false;
			// Quad has no centre, so both centre flags stay false for it.
			if ( symmetry != Display.Quad  )
				r = position == Position.Center || position == Position.Up || position == Position.Down;
			// A Brick has a centre column only when laid out horizontally, made of Center and
			// Down.
			if ( symmetry == Display.Brick )
				r = horizontal && ( position == Position.Center || position == Position.Down );
			return r;
		} set{} }

	public bool centerVert
	{ 
		get
		{
			bool r = false;
			if ( symmetry != Display.Quad  )
			r = position == Position.Center || position == Position.Left || position == Position.Right;
		if ( symmetry == Display.Brick )
			r = vertical && ( position == Position.Center || position == Position.Right );
			return r;
		}set{}
	}
	/// <summary>
	/// Simple and Quad never have a far slot; a Brick has one only along its three-board axis.
	/// </summary>
	public bool farVert { get{ 
				bool r = false;
				if ( symmetry != Display.Quad && symmetry != Display.Simple )
					if ( symmetry != Display.Brick || !horizontal )
						r = !centerVert;
				return r;
		} set{} }
	public bool farHoriz { get{ 
				bool r = false;
				if ( symmetry != Display.Quad && symmetry != Display.Simple ) 
					if ( symmetry != Display.Brick || !vertical )
						r = !centerHoriz;
				return r;
		} set{} }

	/// <summary>
	/// Marks the left-hand column; always false for Simple and Quad.
	/// </summary>
	public bool negaHoriz { get
		{
			bool r = false;
			if ( symmetry != Display.Quad && symmetry != Display.Simple ) r = 
				( position == Position.UpLeft || position == Position.Left || position == Position.DownLeft );
				return r;
		} set{} }
	public bool negaVert { get
	{
			bool r = false;
		if ( symmetry != Display.Quad && symmetry != Display.Simple ) r = 
			(position == Position.UpLeft || position == Position.Up || position == Position.UpRight );
			return r;
	} set{} }

	public static int BoardsInDisplay( Display _display )
	{
		// Display values without a case fall back to 1.
		int r = 1;
		switch ( _display )
		{
		case Display.Simple: r = 2; break;
		case Display.Line: r = 3; break;
		case Display.Quad: r = 4; break;
		case Display.Cross: r = 5; break;
		case Display.Brick: r = 6; break;
		case Display.Sudoku: r = 9; break;
		}
		return r;
	}

	/// <summary>
	/// Square layouts are always vertical; for Simple, Line and Brick the position decides, with
	/// Up-type positions meaning vertical. Positions that fit both orientations (Line's Center;
	/// Brick's Center, Right, Down, DownRight) return _preferred. Example: Brick at Left gives
	/// false, Brick at Up gives true.
	/// </summary>
	public static bool GetVertical( Display _display, Position _position, bool _preferred )
	{
		bool r = true;
		bool preference = false;
		if ( SquareSym( _display ) ) r = true; else
		if ( _display == Display.Simple ) r = _position == Position.Up || _position == Position.Down; else
		if ( _display == Display.Line )
		{
			preference = _position == Position.Center;
			r = _position == Position.Up || _position == Position.Down;
		}

		if ( _display == Display.Brick )
		{
			preference = _position == Position.Center || _position == Position.Right || _position == Position.Down || _position == Position.DownRight;
			r = _position == Position.Up || _position == Position.UpRight;
		}

		if ( preference ) return _preferred;
		return r;
	}

	/// <summary>
	/// Lists every slot of a layout; the count matches BoardsInDisplay, e.g. Brick gives four
	/// shared slots plus two chosen by orientation, six in all.
	/// </summary>
	public static Position[] GetPoses( Display _symmetry, bool _vertical )
	{
		List<Position> r = new List<Position>();

		if ( _symmetry == Display.Simple )
		{
			if ( _vertical )
			{
				r.Add( Position.Up ); r.Add( Position.Down );
			} else
			{
				r.Add( Position.Left ); r.Add( Position.Right );
			}
		}
		if ( _symmetry == Display.Quad )
		{
			r.Add( Position.Up ); r.Add( Position.Right ); r.Add( Position.Down ); r.Add( Position.DownRight );
		}
		if ( _symmetry == Display.Line )
		{
			if ( _vertical )
			{
				r.Add( Position.Up ); r.Add( Position.Down );
			} else
			{
				r.Add( Position.Left ); r.Add( Position.Right );
			}
			r.Add( Position.Center );
		}
		if ( _symmetry == Display.Cross )
		{
			r.Add( Position.Left ); r.Add( Position.Right ); r.Add( Position.Up ); r.Add( Position.Down ); r.Add( Position.Center );
		}
		if ( _symmetry == Display.Brick )
		{
			r.Add( Position.Center ); r.Add( Position.Right ); r.Add( Position.Down ); r.Add( Position.DownRight ); 
			if ( _vertical ) { r.Add( Position.Up ); r.Add( Position.UpRight ); }
			else { r.Add( Position.Left ); r.Add( Position.DownLeft ); }
		}
		if ( _symmetry == Display.Sudoku ) { r.Add( Position.Left ); r.Add( Position.Right ); r.Add( Position.Up ); r.Add( Position.Down ); r.Add( Position.Center );
			r.Add( Position.UpLeft ); r.Add( Position.UpRight ); r.Add( Position.DownLeft ); r.Add( Position.DownRight );
		}
		return r.ToArray();
	}

	public Sym[] GetAll()
	{
		List<Sym> r = new List<Sym>();
		// Orientation is recomputed from the current position with isVertical as preference, so a
		// Line at Center keeps its stored orientation.
		Position[] poses = GetPoses( symmetry, GetVertical( symmetry, position, isVertical ) );
		foreach ( Position p in poses ) r.Add( Derivate( p ) );
		return r.ToArray();
	}

	public Sym Derivate( Position _pos )
	{
			// The copy constructor's ChooseNew still draws a random index before position is
			// overwritten below.
			Sym newTemplate = new Sym( this );

		newTemplate.position = _pos;
		newTemplate.pposition = position;
		// Needed because the copy constructor leaves isVertical at false.
		newTemplate. isVertical = isVertical;
		return newTemplate;
	}

	static Position CheckLefty(Position _position)
	{
		// Without the lefty option this is a no-op; only Left and Right swap, diagonals stay put.
		if (Options.lefty != null)
		{			
			if (Options.lefty.content && _position == Position.Left) return Position.Right;
			else if (Options.lefty.content && _position == Position.Right) return Position.Left;
		}
		return _position;
	}


	//присвоить новое значение позиции (случайно) и вернуть его
	public Position ChooseNew()
	{
		// Without a Game2 instance the first candidate is used instead of a random one; an empty
		// candidate list makes the indexing throw.
		if (Game2.instance == null)
		{
			position = CheckLefty(possiblePositions[0]);
			isVertical =  GetVertical( symmetry, position, isVertical );
			return position;
		}

		int ranPosit =  Random.Range( 0, possiblePositions.Count ); 
		// Game2's rd, when present, replaces Unity's Random so the pick follows that generator;
		// either way the index lies in [0, Count).
		if ( Game2.instance.rd != null ) ranPosit = Game2.instance.rd.Next( 0, possiblePositions.Count );

		position = CheckLefty(possiblePositions[ ranPosit ]);
		// Orientation is reassessed after the pick, keeping the previous flag for positions that
		// fit both ways.
		isVertical =  GetVertical( symmetry, position, isVertical );
		return position;
	}

}
