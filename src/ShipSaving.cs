/*
 * Reads and writes ship save files as JSON under Application.persistentDataPath, creating folders
 * as needed. Each operation has an overload that takes a folder and a name, and one that uses the
 * default Ships/Ship.Ship path. A save deletes any existing file first, and a successful load
 * stores its result in the static LoadedShipSaveFile.
 */
using System.IO;
using UnityEngine;

public static class ShipSaving
{
    public static string SaveFolder = "Ships";
    public static string SaveName = "Ship";

    /// <summary>
    /// Left unchanged when a load finds no file, so it keeps any earlier result, or null if nothing
    /// was ever loaded.
    /// </summary>
    public static ShipSaveFile LoadedShipSaveFile;

    public static void SaveShipSaveFile(ShipSaveFile shipSaveFile, string saveFolder, string saveName)
    {
        DeleteShipSaveFile(saveFolder, saveName);
        var saveFilePath = GeneratePath(saveFolder, saveName);
        File.WriteAllText(saveFilePath, JsonUtility.ToJson(shipSaveFile));
    }
    /// <summary>
    /// Returns false when the file is missing.
    /// </summary>
    public static bool LoadShipSaveFile(string saveFolder, string saveName)
    {
        string saveFilePath = GeneratePath(saveFolder, saveName);
        if (File.Exists(saveFilePath))
        {
            LoadedShipSaveFile = JsonUtility.FromJson<ShipSaveFile>(File.ReadAllText(saveFilePath));
            return true;
        }
        return false;
    }
    public static void DeleteShipSaveFile(string saveFolder, string saveName)
    {
        string saveFilePath = GeneratePath(saveFolder, saveName);
        if(File.Exists(saveFilePath))
            File.Delete(saveFilePath);
    }
    public static void SaveShipSaveFile(ShipSaveFile shipSaveFile)
    {
        DeleteShipSaveFile(SaveFolder, SaveName);
        var saveFilePath = GeneratePath();
        File.WriteAllText(saveFilePath, JsonUtility.ToJson(shipSaveFile));
    }
    public static bool LoadShipSaveFile()
    {
        string saveFilePath = GeneratePath();
        if (File.Exists(saveFilePath))
        {
            LoadedShipSaveFile = JsonUtility.FromJson<ShipSaveFile>(File.ReadAllText(saveFilePath));
            return true;
        }
        return false;
    }
    public static void DeleteShipSaveFile()
    {
        string saveFilePath = GeneratePath();
        if (File.Exists(saveFilePath))
            File.Delete(saveFilePath);
    }

    /// <summary>
    /// Builds the file path and creates each missing folder along it. The path is split on '/' with
    /// the file name left off. An empty segment, such as the one before a leading '/', is only
    /// appended and never created, so the rebuilt path keeps its root.
    /// </summary>
    public static string GeneratePath(string saveFolder, string saveName)
    {
        string finalLocation = Application.persistentDataPath + "/" + saveFolder + "/" + saveName + ".Ship";
        string[] paths = finalLocation.Remove(finalLocation.LastIndexOf('/')).Split("/".ToCharArray());
        finalLocation = string.Empty;
        foreach (string path in paths)
        {
            finalLocation += path;
            if (path != string.Empty && !Directory.Exists(finalLocation))
                Directory.CreateDirectory(finalLocation);
            finalLocation += "/";
        }
        finalLocation += saveName + ".Ship";
        return finalLocation;
    }
    public static string GeneratePath()
    {
        string finalLocation = Application.persistentDataPath + "/Ships/Ship.Ship";
        // TrimEnd removes any trailing characters that appear in "/Ship.Ship", not that exact
        // suffix. Here trimming stops at the 's' that ends "Ships", so the folder path is kept.
        string[] paths = finalLocation.TrimEnd("/Ship.Ship".ToCharArray()).Split("/".ToCharArray());
        finalLocation = string.Empty;
        foreach (string path in paths)
        {
            finalLocation += path;
            if (path != string.Empty && !Directory.Exists(finalLocation))
                Directory.CreateDirectory(finalLocation);
            finalLocation += "/";
        }
        finalLocation += "Ship.Ship";
        return finalLocation;
    }
}
