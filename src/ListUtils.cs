using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

//A static class for our extension
public static class ListUtils
{
    //Note the special 'this' keyword as first parameter
    public static void Shuffle<T>(this IList<T> list)
    {  
        // A new Random is seeded from the clock, so two calls very close together can give the
        // same order.
        System.Random rng = new System.Random();  
       
        //loop around to generate a random index smaller every time, then swap the values at the current index with those at the random index generated
        int n = list.Count;
        // Fisher-Yates shuffle: each position n takes a random element from 0 to n inclusive.
        // Lists with 0 or 1 items stay unchanged.
        while(n > 1)
        {  
            n--;
            int k = rng.Next(n + 1);  
            T value = list[k];  
            list[k] = list[n];  
            list[n] = value;  
        }  
    }
}
