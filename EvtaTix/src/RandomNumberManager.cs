/*
 * Provides game-wide random numbers from two separately seeded TinyMT generators: a board-session
 * one that can be reseeded at any time and a game-persistent one seeded only by Init. Start calls
 * Init with fresh seeds. Every public generator method picks a generator through
 * GetRandomInterface and returns zero until Init has run.
 */
using UnityEngine;
using SomaSim.Math;
using EvtaTix.Utilities;

public class RandomNumberManager : SingletonGameObject<RandomNumberManager>
{
	private IRandom _boardSessionRandom = new TinyMT();
	private IRandom _gamePersistentRandom = new TinyMT();
	
	private uint _currentBoardSessionSeed = 0;
	private uint _gamePersistentSeed = 0;
	
	/// <summary>
	/// Set only at the end of Init; while false, every generator call logs an error and returns 0
	/// or 0.0f.
	/// </summary>
	private bool _initialized = false;

	//Instance variables are initialized before Awake methods - need to use Start instead
	void Start()
	{
		Init(false, 0, 0);
	}
	
	private IRandom GetRandomInterface(bool boardSessionRandom)
	{
		if(!_initialized)
		{
			DebugLog.LogError("Random number generators not initialized prior to use!"); 
			// The null return is what makes each public method fall back to zero.
			return null;
		}
		
		return (boardSessionRandom) ? _boardSessionRandom : _gamePersistentRandom;
	}
	
	private uint GetNewSeed()
	{
		// The long tick count is XORed with a sign-extended int, and the uint cast keeps only its
		// low 32 bits.
		return (uint)(System.DateTime.Now.Ticks ^ Random.Range(int.MinValue, int.MaxValue));
	}
	
	public void Init(bool overrideSeeds, uint gamePersistentOverrideSeed, uint boardSessionOverrideSeed)
	{
		uint newSeed = (overrideSeeds) ? gamePersistentOverrideSeed : GetNewSeed();
		_gamePersistentRandom.Init(newSeed);
		_gamePersistentSeed = newSeed;
		
		// With overrideSeeds false, this draws a second fresh seed, separate from the persistent
		// one.
		RegenerateBoardSessionSeed(overrideSeeds, boardSessionOverrideSeed);
		
		_initialized = true;
	}
	
	public uint CurrentBoardSessionSeed
	{
		get { return _currentBoardSessionSeed; }
	}
	
	public uint GamePersistantSeed
	{
		get { return _gamePersistentSeed; }
	}
	
	public uint RegenerateBoardSessionSeed(bool overrideSeed = false, uint seedForOverride = 0)
	{
		uint newSeed = (overrideSeed) ? seedForOverride : GetNewSeed();
		_boardSessionRandom.Init(newSeed);
		// Kept so callers can read back the active seed through CurrentBoardSessionSeed.
		_currentBoardSessionSeed = newSeed;
		return newSeed;
	}
	
	//Generates a random number x where min <= x < max
	public int Range(int min, int max, bool boardSessionRandom = true)
	{
		IRandom randomInterface = GetRandomInterface(boardSessionRandom);
		
		if(randomInterface == null)
		{
			return 0;
		}		
		
		// When min equals max, min is returned without calling Generate, so no value is drawn from
		// the generator.
		return (min == max) ? min : randomInterface.Generate(min, max);
	}
	
	//Generates a random number x where min <= x <= max
	public float Range(float min, float max, bool boardSessionRandom = true)
	{
		IRandom randomInterface = GetRandomInterface(boardSessionRandom);
		
		if(randomInterface == null)
		{
			return 0.0f;
		}
		
		return randomInterface.Generate(min, max);
	}
	
	public float GenerateFloat(bool boardSessionRandom = true)
	{
		IRandom randomInterface = GetRandomInterface(boardSessionRandom);
		
		if(randomInterface == null)
		{
			return 0.0f;
		}
		
		return randomInterface.GenerateFloat();
	}
}
