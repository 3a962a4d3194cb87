using UnityEngine;
using System.Collections.Generic;

public class Larry : MonoBehaviour
{
	public static Larry instance;
	private LarryState currentState;

	public Larry_Identify identify;
	public Larry_Explore explore;
	public Larry_Solve solve;

	public Renderer[] renderers;

	public float level = 0;
	private const float maxLevel = 10.0f;

	public float levelAvg = 0;

	public int gamesPlayed = 0;

	public int curX = 0;
	public int curY = 0;

	private int speedTier = 0;

	public bool repeat = false;

	/// <summary>
	/// The chance goes from _min at level 0 to _max at level 10; at level 5, DoRoll(0.25f, 1.0f)
	/// succeeds when Random.value is below 0.625.
	/// </summary>
	public bool DoRoll(float _min, float _max)
	{
		float t = Mathf.Lerp(_min, _max, level / maxLevel);
		return(Random.value < t);
	}

	public float LerpLevel(float _min, float _max)
	{
		return Mathf.Lerp(_min, _max, level / maxLevel);
	}

	void Start()
	{
		allStates = new List<LarryState>();

		identify = new Larry_Identify();
		allStates.Add(identify);
		explore = new Larry_Explore();
		allStates.Add(explore);
		solve = new Larry_Solve();
		allStates.Add(solve);

		instance = this;
		// The round event comes before the new drawing is made: the new round starts on the next frame.
		Game2.onSetupRound += delegate(Round _round) { if(currentState != null || repeat) { Clean(); Invoke("NewRound", 0); } };
	}

	public void NewRound()
	{
		Clean();
		ChangeState(identify);
	}

	void Update()
	{
		// When false, the renderers below are also hidden, so Larry is not shown between games.
		if(currentState != null && !Game2.instance.inGame) StopGame(Game2.instance.win);
		bool nextRenderState = (currentState != null && Game2.instance.inGame && !Game2.blockInteraction);
		if(nextRenderState)
		{
			currentState.Update(Time.deltaTime);

			for(int i = 0; i < Game2.instance.model_quad.instances.Count; i++)
			{
				CubiInstance _i = Game2.instance.model_quad.instances[i];
				if(_i.original.x == curX && _i.original.y == curY)
				{
					transform.position = Vector3.Lerp(transform.position, _i.transform.position, Time.deltaTime * 5.0f);
					transform.localScale = _i.transform.localScale;
				}
			}
		}

		for(int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = nextRenderState;
		}


		if(Input.GetKeyDown(KeyCode.L))
		{
			repeat = false;
		}

		float[] speeds = new float[6] {1.0f, 2.0f, 5.0f, 10.0f, 50.0f, 100.0f };
		if(Input.GetKeyDown(KeyCode.P))
		{
			speedTier = Mathf.Clamp(speedTier + 1, 0, speeds.Length - 1);
			Time.timeScale = speeds[speedTier];
		}
		if(Input.GetKeyDown(KeyCode.I))
		{
			speedTier = Mathf.Clamp(speedTier - 1, 0, speeds.Length - 1);
			Time.timeScale = speeds[speedTier];
		}
	}

	List<LarryState> allStates;

	public void ChangeState(LarryState _newState)
	{
		if(currentState != null)
		{
			currentState.Exit(_newState);
		}

		LarryState _oldState = currentState;
		currentState = _newState;
		_newState.Enter(_oldState);
	}

	private void Clean()
	{
		for(int i = 0; i < allStates.Count; i++)
		{
			allStates[i].Reset();
		}

		currentState = null;
	}

	public void StartGame()
	{
		repeat = true;

		Clean();
		ChangeState(identify);
	}

	public void StopGame(bool _win)
	{
		// A win lowers level by one, never below 0; a loss takes the else branch and adds one,
		// clamped to maxLevel.
		if(_win)
		{
			level = Mathf.Max(level - 1.0f, 0.0f);
		}
		else
		{
			level = Mathf.Clamp(level + 1.0f, 0.0f, maxLevel);
		}

		gamesPlayed = gamesPlayed + 1;
		// Running mean of level over all games: when gamesPlayed reaches 3 with an average of 2
		// and the new level is 5, levelAvg becomes 2/3*2 + 5/3 = 3.
		levelAvg = (float)(gamesPlayed - 1) / gamesPlayed * levelAvg + level / gamesPlayed;

		currentState = null;
	}
}
