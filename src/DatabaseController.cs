using System.IO;
using SimpleSQL;
using UnityEngine;

/// <summary>
/// Opens the save's database; a new save first runs Resources "Database", which builds the schema
/// and the new company's rows and sets the schema version.
/// </summary>
public class DatabaseController : JaldeRexSingleton<DatabaseController>
{
    public SimpleSQLManager dbManager;

    public int DatabaseVersion;

    public override void Awake()
    {
        base.Awake();
        Directory.CreateDirectory(Application.persistentDataPath);
        string databaseFile = Path.Combine(Application.persistentDataPath, "Database.db");
        bool newDatabase = !File.Exists(databaseFile);
        dbManager = new SimpleSQLManager(databaseFile);
        if (newDatabase)
        {
            dbManager.Execute(Resources.Load<TextAsset>("Database").text);
        }
        DatabaseVersion = int.Parse(dbManager.QueryGeneric("PRAGMA user_version").rows[0]["user_version"].ToString());
    }
}
