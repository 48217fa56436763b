using System;
using UnityEngine;

public class RandomHelper  {
    
    // x = x coordinate
    // y = y coordinate
    // key = any number that changes with every new level, but stays the same while both the level and the coordinates remain the same
    // i.E.: Erase the seed between levels, but if the level stays the same, recalculating something will give the same result again.
    public static int Range(int x, int y, int key, int range)
    {
        var h = (uint)key;
        h = h ^ (uint)x; 
        // unchecked lets the multiplication wrap modulo 2^32 instead of throwing.
        h = unchecked(h * (uint)1373058189);
        h = h ^ (uint)2245778850;
        // Swapping the 16-bit halves mixes the high bits into the low bits that the modulo keeps.
        h = ((h << 16) ^ (h >> 16));
        h = unchecked(h * (uint)1971909255);
        h = h ^ (uint)y;
        h = unchecked(h * (uint)1215976793);
        h = (uint)(h ^ 1686663705);
        h = ((h << 16) ^ (h >> 16));
        h = unchecked(h * (uint)1663600273);
       
        return (int)(h % range);
    }


 }
