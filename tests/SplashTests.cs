/*
 * Checks splash against the engine stubs, giving each test its own temporary persistentDataPath
 * and capturing Console output so that the LoadScene lines the stub prints can be asserted. Tests
 * seed the SQLite database from the packaged copy in streamingAssetsPath, drive the script through
 * Program's BuildScene and Send, and then read the panels, the errorText label and the scene. The
 * scene, the loaded bundles and Console.Out are static, so tests run one at a time and Dispose
 * resets each of them.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Mono.Data.Sqlite;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SplashTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a fresh Guid-named folder and
    /// starts with no database.
    /// </summary>
    readonly string dataFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    public SplashTests()
    {
        Application.persistentDataPath = dataFolder;
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        // The stub keeps loaded bundle paths in a static list and refuses a path already in it, so
        // clearing the list lets the next test load testbundle again.
        AssetBundle.UnloadAllAssetBundles(false);
        // BuildScene clears only what it built, so ImageTarget and the models parented under it
        // are destroyed here. Destroy removes the children too.
        if (GameObject.Find("ImageTarget"))
            UnityEngine.Object.Destroy(GameObject.Find("ImageTarget"));
        // File.Delete does not throw when the file is absent, which is the case in tests that
        // never write the bundle.
        File.Delete(Application.streamingAssetsPath + "/testbundle");
        Directory.Delete(dataFolder, true);
    }

    string Database { get { return dataFolder + "/synorixar001.db"; } }

    void Sql(string commandText, params object[] values)
    {
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + Database))
        using (SqliteCommand command = new SqliteCommand(commandText, connection))
        {
            connection.Open();
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@" + i, values[i]);
            command.ExecuteNonQuery();
        }
    }

    long Count(string table)
    {
        using (SqliteConnection connection = new SqliteConnection("Data Source=" + Database))
        using (SqliteCommand command = new SqliteCommand("SELECT count(*) FROM " + table, connection))
        {
            connection.Open();
            return (long)command.ExecuteScalar();
        }
    }

    splash Run(bool loginRequired)
    {
        splash script = Program.BuildScene(loginRequired);
        Program.Send(script, "Start");
        Program.Send(script, "Update");
        return script;
    }

    static string ErrorText { get { return GameObject.Find("errorText").GetComponent<Text>().text; } }

    /// <summary>
    /// Copying the packaged database supplies the tables, and the Users row then holds the token
    /// that later checks expect to be posted or wiped.
    /// </summary>
    void SaveToken()
    {
        File.Copy(Application.streamingAssetsPath + "/synorixar001.db", Database);
        Sql("INSERT INTO Users(Token, value) VALUES('token', @0)", "saved-token");
    }

    [Fact]
    public void StartWithLoginAndNoTokenCopiesTheDatabaseAndLoadsLogin()
    {
        Run(true);

        Assert.Contains("LoadScene: Login", output.ToString());
        // Count opens the file in dataFolder, so these checks pass only when the database was
        // copied there. A missing file would be created empty, and the query would then fail on
        // the missing table.
        Assert.Equal(0, Count("Users"));
        Assert.Equal(0, Count("armodels"));
    }

    [Fact]
    public void StartWithASavedTokenAndNoServerShowsCannotConnect()
    {
        SaveToken();

        splash script = Run(true);

        Assert.True(script.OfflinePanel.gameObject.activeSelf);
        Assert.False(script.ErrorPanel.gameObject.activeSelf);
        Assert.Equal("Cannot connect to destination host.\nPlease check your connection \nand restart the application", ErrorText);
        Assert.DoesNotContain("LoadScene", output.ToString());
    }

    [Fact]
    public async Task StartWithASavedTokenPostsItAndShowsTheRefusal()
    {
        SaveToken();
        string posted = null;
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:8014/check/");
            listener.Start();
            // The answer runs on another thread because the stub WWW blocks in its constructor
            // until a response arrives. Answering on this thread would make Run hang.
            Task answer = Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                posted = new StreamReader(context.Request.InputStream).ReadToEnd();
                // A 403 makes GetResponse throw a WebException that carries the response, so the
                // stub sets error from the status instead of reporting no connection.
                context.Response.StatusCode = 403;
                context.Response.Close();
            });

            splash script = Run(true);
            await answer;

            Assert.Equal("token=saved-token&hw_id=" + SystemInfo.deviceUniqueIdentifier, posted);
            Assert.True(script.ErrorPanel.gameObject.activeSelf);
            Assert.Equal("Your subscription has expired!\nPlease contact admin ", ErrorText);
            Assert.DoesNotContain("LoadScene", output.ToString());
        }
    }

    [Fact]
    public void StartWithoutLoginPastTheEndDateShowsExpired()
    {
        splash script = Run(false);

        Assert.Equal("Your Subscription has Expired", ErrorText);
        Assert.True(script.ErrorPanel.gameObject.activeSelf);
        Assert.DoesNotContain("LoadScene", output.ToString());
    }

    [Fact]
    public void SignoutEmptiesUsersAndLoadsLogin()
    {
        SaveToken();

        Program.BuildScene(true).OnSignoutClick();

        Assert.Equal(0, Count("Users"));
        Assert.Contains("LoadScene: Login", output.ToString());
    }

    /// <summary>
    /// GUI_Fields index 0 is empty, so the animations sit at indexes 1 and 2. SCALE is replaced by
    /// whatever value Model is given.
    /// </summary>
    const string ModelData = @"{""Bundle_Name"": ""testbundle"",
        ""Model_Field"": [{""Model_Name"": ""Heart"", ""Location"": [""1"", ""2"", ""3""], ""Rotation"": [""0"", ""90"", ""0""], ""Scale"": ""SCALE""}],
        ""GUI_Fields"": [{}, {""animation"": [{""Model_Name"": ""Heart"", ""Animation"": ""Beat"", ""Audio"": ""Pulse""}]}, {""animation"": [{""Model_Name"": ""Heart"", ""Animation"": ""Wave""}]}]}";

    static SimpleJSON.JSONNode Model(string scale)
    {
        return SimpleJSON.JSON.Parse(ModelData.Replace("SCALE", scale));
    }

    void LoadModel(string scale)
    {
        // ImageTarget is made only once, so a second LoadModel in the same test reuses the same
        // parent.
        if (!GameObject.Find("ImageTarget"))
            new GameObject("ImageTarget");
        File.WriteAllLines(Application.streamingAssetsPath + "/testbundle", new[] { "GameObject Heart", "AnimationClip Beat", "AnimationClip Wave", "AudioClip Pulse" });
        // The stub StartCoroutine runs the whole coroutine before it returns, so the model is
        // already in place when LoadModel ends.
        Program.BuildScene(false).StartCoroutine(splash.LoadInitialModels("testbundle", Model(scale)));
    }

    [Fact]
    public void GetArModelInfoReadsTheRowAndItsFields()
    {
        File.Copy(Application.streamingAssetsPath + "/synorixar001.db", Database);
        Sql("INSERT INTO armodels(modelName, modelData) VALUES(@0, @1)", "Heart", ModelData);

        splash.ArModelClass info = splash.GetArModelInfo("Heart");

        Assert.Equal("Heart", info.ModelName);
        Assert.Equal("Beat", (string)info.GUIFields[1]["animation"][0]["Animation"]);
        Assert.Equal("SCALE", (string)info.ModelField[0]["Scale"]);
    }

    [Fact]
    public void LoadInitialModelsPlacesTheModelUnderImageTargetAndRescalesItWhenThere()
    {
        LoadModel("2");
        GameObject model = GameObject.Find("Heart");

        Assert.Same(GameObject.Find("ImageTarget").transform, model.transform.parent);
        Assert.Equal(3f, model.transform.localPosition.z);
        Assert.Equal(90f, model.transform.localEulerAngles.y);
        Assert.Equal(2f, model.transform.localScale.x);
        Assert.Equal("Pulse", model.GetComponent<AudioSource>().clip.name);
        Assert.Equal("Beat", model.GetComponent<Animation>().GetClip("Beat").name);
        Assert.Equal("Wave", model.GetComponent<Animation>().GetClip("Wave").name);

        LoadModel("0.5");

        Assert.Same(model, GameObject.Find("Heart"));
        Assert.Equal(0.5f, model.transform.localScale.x);
        Assert.Equal(2, model.GetComponents<AudioSource>().Length);
    }

    [Fact]
    public void UnLoadModelTakesTheModelOutOfTheScene()
    {
        LoadModel("1");

        splash.UnLoadModel("testbundle", Model("1"));

        Assert.Null(GameObject.Find("Heart"));
        // LoadFromFile gives a bundle only for a path that is not already loaded, so a true result
        // shows that the bundle was unloaded.
        Assert.True(AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/testbundle"));
    }
}
