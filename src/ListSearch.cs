/*
 * Finds the first place where a list appears as a contiguous run inside another list, comparing
 * elements with Equals.
 */
using System;
using System.Collections.Generic;

public static class ListSearch<T>
{	
	public static int IndexOf(List<T> list, List<T> sublist)
	{
		return IndexOf(0, list, sublist);
	}
	
	public static int IndexOf(int start, List<T> list, List<T> sublist)
	{
		// For list [1,2,3,2,3] and sublist [2,3], this returns 1, or 3 when start is 2. A longer
		// sublist skips the loop and returns -1, and an empty sublist matches at start itself.
		for (int i = start; i <= list.Count - sublist.Count; i++) 
		{
			int j = 0;
			while (j < sublist.Count) 
			{
		        if (!list[i + j].Equals(sublist[j])) 
				{
		            break;
		        }
				if (j < sublist.Count) j++;
		    }

			if (j == sublist.Count) 
			{
		        return i;
		    }
		}
		return -1;
	}
	
	public static bool Contains(List<T> list, List<T> sublist)
	{
		return Contains(0, list, sublist);
	}
	
	/// <summary>
	/// This runs the same scan as IndexOf(start, …) but reports only whether a match exists.
	/// </summary>
	public static bool Contains(int start, List<T> list, List<T> sublist)
	{
		for (int i = start; i <= list.Count - sublist.Count; i++) 
		{
			int j = 0;
			while (j < sublist.Count) 
			{
		        if (!list[i + j].Equals(sublist[j])) 
				{
		            break;
		        }
				if (j < sublist.Count) j++;
		    }

			if (j == sublist.Count) 
			{
		        return true;
		    }
		}
		return false;
	}
}
