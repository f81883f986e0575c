/*
 * Loads names from a newline-separated text asset and banned words from a comma-separated one into
 * static lists, and keeps the player's name in PlayerPrefs. It builds opponent name lists that mix
 * distinct picks from the loaded names with generated 玩家-plus-number names. nameList shrinks only
 * when the player's current name is removed from it, and it is refilled from playerNameList once
 * empty.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class NameCreater : MonoBehaviour
{
    public TextAsset nameText;

    public TextAsset sensitiveText;
    public static List<string> nameList;
    public static List<string> playerNameList;
    public static List<string> sensitiveList;
    void Awake()
    {
        nameList = new List<string>();
        sensitiveList = new List<string>();
        playerNameList = new List<string>();
        var names = nameText.text.Split('\n');
        for (int i = 0; i < names.Length; i++)
        {
            if (!string.IsNullOrEmpty(names[i]))
            {
                nameList.Add(names[i]);
                playerNameList.Add(names[i]);
            }
        }
        names = sensitiveText.text.Split(',');
        for (int i = 0; i < names.Length; i++)
        {
            if (!string.IsNullOrEmpty(names[i]))
            {
                sensitiveList.Add(names[i]);
            }
        }
    } 

    public static string GetPlayerName()
    {
        var playerName = PlayerPrefs.GetString("PlayerName");
        if (string.IsNullOrEmpty(playerName))
        {
            playerName = "高手请改名";
            PlayerPrefs.SetString("PlayerName", playerName);
        }

        return playerName;
    }

    public static bool CheckPlayerName(string playerName)
    {
        // Returns false if the name contains any ASCII letter or underscore, so "abc" fails and
        // "张三1" passes.
        var group = new Regex(@"[a-zA-Z_]+").Match(playerName);
        return !group.Success;
    }
    public static void SetPlayerName(string name)
    {
        PlayerPrefs.SetString("PlayerName",name);
    }
    
    public static List<string > GetName(int count,int randompercent)
    {
        nameList.Remove(GetPlayerName());
        ReFullNames();
        var returnList = new List<string>();
        // randompercent is used as a count: with count 10 and randompercent 3, seven names come
        // from nameList and three are generated; nameCount must not exceed nameList.Count.
        var nameCount = count - randompercent;
        var indexList = new List<int>();
        for (int i = 0; i < nameList.Count; i++)
        {
            indexList.Add(i);
        }
        for (int i = 0; i < nameCount; i++)
        {
            // Drawing from a shrinking index list keeps the names picked from nameList distinct.
            var tempindex = Random.Range(0, indexList.Count);
            var nameindex = indexList[tempindex];
            returnList.Add(nameList[nameindex]);
            indexList.RemoveAt(tempindex);
        }

        var tempList = new List<int>();
        var myCount = 0;
        // If the player's name is 玩家 followed by a number, that number is excluded so no generated
        // name matches it; otherwise myCount stays 0.
        int.TryParse(GetPlayerName().Replace("玩家", ""), out myCount);
        for (int i = 0; i < count - nameCount; i++)
        {
            // The integer upper bound is exclusive, so numbers fall in 10000 to 99998, and
            // tempList keeps them distinct.
            var ran = Random.Range(10000,99999);
            while (tempList.Contains(ran) || myCount == ran )
            {
                ran = Random.Range(10000, 99999);
            }

            tempList.Add(ran);
            returnList.Add("玩家"+ran);
        }


        return returnList;
    }

    static void ReFullNames()
    {
        if (nameList.Count == 0)
        {
            for (int i = 0; i < playerNameList.Count; i++)
            {
                if (!string.IsNullOrEmpty(playerNameList[i]))
                {
                    nameList.Add(playerNameList[i]);
                }
            }
        }
    }

    public static bool CheckInSensitiveList(string name)
    {
        // Spaces are removed first, so banned words written with spaces between characters still
        // match.
        name = name.Replace(" ", "");
        foreach (var sen in sensitiveList)
        {
            if (name.Contains(sen) && !string.IsNullOrEmpty(sen))
            {
                Debug.Log(sen);
                return true;
            }
        }

        return false;
    }
}
