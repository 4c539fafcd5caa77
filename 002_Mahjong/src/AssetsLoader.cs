/*
 * Loads level layouts, reward and tile text, and sprites from Unity Resources folders. Each public
 * getter builds a path from a fixed folder plus the caller's name or number and goes through
 * GetText or GetTexture. It then parses the text, wraps it in a StringReader, or turns the whole
 * texture into a sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;

public class AssetsLoader : MonoBehaviour
{
    public AssetsLoader()        
    {
    }
    
    public Point[] GetLevel(int levelNumber)
    {
        TextAsset text = GetText("Levels/Level " + levelNumber);
        Debug.Log("Load TextAssets: " + text.name);
        
        StringReader reader = new StringReader(text.text);
        
        List<Point> points = new List<Point>(150);
        
        string line;
        // Blank lines and lines starting with # or D are skipped; every other line must hold at
        // least three space-separated integers, e.g. "3 5 1" becomes Point(3, 5, 1), and a
        // non-number throws from int.Parse.
        while ((line = reader.ReadLine()) != null) {
            if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("D"))
                continue;
            var tile = line.Split(' ');
            points.Add(new Point(int.Parse(tile[0]), int.Parse(tile[1]), int.Parse(tile[2])));
        }
        // An odd number of points, e.g. 143, throws instead of returning the array.
        if (points.Count % 2 != 0)
            throw new Exception("Invalid odd tile count!");
        return points.ToArray();
    }

    public  Sprite GetPresent(string name)
    {
        Texture2D texture = GetTexture("CollectionPresent/" + name) as Texture2D;
        // The rect spans the full texture, and pivot (0, 0) sits at the sprite's bottom-left
        // corner; the same holds for the tile and avatar sprites below.
        return Sprite.Create(texture,new Rect( 0, 0, texture.width, texture.height), new Vector2(0, 0));
    }

    public  StringReader GetRewards()
    {
        TextAsset text = GetText("Rewardes/Rewardes");
        Debug.Log("Load TextAssets: " + text.name);

        return new StringReader(text.text);
    }
    public  Sprite GetTileIcon(string name)
    {
        Texture2D texture = GetTexture("CollectionTiles/" + name) as Texture2D;
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
    }

    public  Sprite GetAvatar(int id)
    {
        Texture2D texture = GetTexture("Avatars/avatar-"+id) as Texture2D;
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
    }
    public StringReader GetTiles()
    {
        TextAsset text = GetText("Tiles/LevelTiles");
        Debug.Log("Load TextAssets: " + text.name);

        return new StringReader(text.text);
    }

    /// <summary>
    /// Resources.Load gives null when nothing is found at the path, and the as-cast also gives null
    /// for an asset of another type.
    /// </summary>
    public TextAsset GetText(string path)
    {
        return UnityEngine.Resources.Load(path, typeof(TextAsset)) as TextAsset;
    }

    public Texture GetTexture(string path)
    {
        return UnityEngine.Resources.Load(path, typeof(Texture)) as Texture;
    }
}
