/*
 * Grows or shrinks an array passed by reference. It copies the contents into a new array one slot
 * longer or shorter, then repoints the caller's variable at it, so each call allocates and copies
 * all elements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ArrayHelper
{
	public static T AddArrayElement<T>( ref T[] array )
		where T : new()
	{
		return AddArrayElement<T>( ref array, new T() );
	}

	public static T AddArrayElement<T>( ref T[] array, T elToAdd )
	{
		// A null array becomes a one-element array holding elToAdd.
		if( array == null )
		{
			array = new T[1];
			array[0] = elToAdd;
		}
		else
		{
			T[] newArray = new T[array.Length + 1];
			array.CopyTo( newArray, 0 );
			newArray[array.Length] = elToAdd;
			array = newArray;
		}

		return elToAdd;
	}

	/**
	 * 配列の指定された要素を削除する.
	 * @param array 対象の配列.
	 * @param index 削除する要素のインデックス.
	 */
	public static void DeleteArrayElement<T>( ref T[] array, int index )
	{
		// An out-of-range index only logs a warning and leaves the array as it was.
		if( index >= array.Length || index < 0 )
		{
			Debug.LogWarning( "invalid index in DeleteArrayElement: " + index );
			return;
		}

		T[] newArray = new T[array.Length - 1];
		int i;
		// Elements before index keep their slots and later ones shift down by one, e.g. deleting
		// index 1 from {a,b,c} gives {a,c}.
		for( i = 0 ; i < index ; i++ )
		{
			newArray[i] = array[i];
		}
		for( i = index + 1 ; i < array.Length ; i++ )
		{
			newArray[i - 1] = array[i];
		}

		array = newArray;
	}
}
