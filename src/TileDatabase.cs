using UnityEngine;
using System.Xml.Serialization;

public class TileDatabase : MonoBehaviour
{
    // Singleton implementation of the _tileDatabase
    public TileDatabase() { }
    protected static TileDatabase _instance = null;

    // read csv of all tiles for lookup when we instantiate a tile prefab
    protected CSVDict _tilesData;
    public CSVDict tilesData { get { return _tilesData; } }

    /// <summary>
    /// The file is parsed once here, so lookups never reread it.
    /// </summary>
    void Awake()
    {
        // set singleton reference to this instance
        _instance = this;
        
        // parse the file
        _tilesData = CSVParser.parseCSVFile("tiles - 1");
    }

    /// <summary>
    /// Returns null until some instance has run Awake. With several instances, the last Awake wins.
    /// </summary>
    public static string getAttribute(string tileID, string attributeName)
    {
        // if no instance has been attached to our component, return null.
        if (_instance == null) { return null; }
        return _instance.tilesData.getAttribute(tileID, attributeName);
    }
}
