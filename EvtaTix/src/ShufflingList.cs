/*
 * Hands out stored items in random order and reshuffles once every item has been served. Adding or
 * clearing sets the index to -1, so the next GetNextItem call reshuffles before reading. An empty
 * list returns the fallback value given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ShufflingList<T>
{
	private T _invalidReturnValue;
	private List<T> _list = new List<T>();
    //! Starting with -1 will cause the list to get initialized
    private int _currentIndex = -1;
    
    public ShufflingList( T invalidReturnValue )
    {
        _invalidReturnValue = invalidReturnValue;
    }

    public int Count { get { return _list.Count; } }

    public void Clear()
    {
        _list.Clear();
        _currentIndex = -1;
    }

    public void Add( T item )
    {
        _list.Add( item );
        _currentIndex = -1;
    }

    public void Add( params T[] itemArray )
    {
        foreach( T item in itemArray )
        {
            _list.Add( item );
        }
        
        _currentIndex = -1;
    }

    public T GetNextItem( bool boardSessionRandom = false )
    {
        if( _list.Count <= 0 )
            return _invalidReturnValue;

        CheckForShuffle( boardSessionRandom );
        // Returns the current item, then advances; once the index reaches Count, the next call
        // reshuffles.
        return _list[ _currentIndex++ ];
    }

    private void ShuffleList( bool boardSessionRandom )
    {
        int listCount = _list.Count;
        for( int index = 0; index < listCount; index++ )
        {
            // Each slot swaps with a position drawn from the shared random manager, and the flag
            // is passed through.
            int swapIndex = SingletonGameObject<RandomNumberManager>.Instance.Range( 0, listCount, boardSessionRandom );
            if( index != swapIndex )
            {
                T temp = _list[ index ];
                _list[ index ] = _list[ swapIndex ];
                _list[ swapIndex ] = temp;
            }
        }

        _currentIndex = 0;
    }

    private void CheckForShuffle( bool boardSessionRandom )
    {
        // Covers both the fresh -1 state and a fully served list.
        if( _currentIndex < 0 || _currentIndex >= _list.Count )
        {
            ShuffleList( boardSessionRandom );
        }     
    }
}
