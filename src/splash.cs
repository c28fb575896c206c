/*
 * Runs a timed splash sequence, makes sure a local SQLite database is in persistent storage, and
 * then chooses the next scene. When login is required, the stored token and a hardware id are
 * posted to a URL read from settings.xml; otherwise a fixed expiry check runs. post_data and r
 * report problems by setting message, erred and offline, and Update turns those flags into panel
 * text on every frame. Static helpers read model JSON from the armodels table and load, set up or
 * unload asset bundle content under an ImageTarget object. They share the static dbcon, bundle and
 * clone fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Collections;
using System.Data;
using Mono.Data.Sqlite;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using SimpleJSON;
using System.Security.Cryptography.X509Certificates;

public class splash : MonoBehaviour {

	public Transform ErrorPanel;
	public Transform OfflinePanel;
	public IEnumerator getresponse;
	string filepath;
	/// <summary>
	/// File name of the database, used both for the bundled copy in streaming assets and for the
	/// working copy under persistentDataPath.
	/// </summary>
	string databaseName = "synorixar001.db";
	string connection;
	/// <summary>
	/// Text that Update shows in the error panel whenever erred is set.
	/// </summary>
	string message = " ";
	/// <summary>
	/// Static so that GetArModelInfo can use it; every method that opens the database assigns a new
	/// connection here, replacing whatever it held.
	/// </summary>
	static IDbConnection dbcon;
    IDbCommand dbcmd;
	string resp = "";
	string comtext;
	/// <summary>
	/// erred and offline are set by post_data or r and polled by Update every frame, so once they
	/// are set the panels stay up.
	/// </summary>
	bool erred = false;
	bool offline = false;
	static int model_no = 0;
	bool hwerror = false;
	/// <summary>
	/// Last bundle loaded by LoadInitialModels; its later loops load animation and audio assets
	/// from it.
	/// </summary>
	static AssetBundle bundle;
	static string bundleName;
	/// <summary>
	/// Model instance that LoadInitialModels places and configures; later loops add clips and audio
	/// sources to whatever it points to.
	/// </summary>
	static GameObject clone;
	/// <summary>
	/// Set in the Inspector: true runs the server token check in Start, false runs the local date
	/// check in r.
	/// </summary>
	public bool Login_Required;
	private bool logincheck = true;
	public static AudioSource source1;
	IEnumerator myresponse;
	IDataReader reader;
	public Font font;
    private GUIStyle guiStyle;
    private Font myFont;
    private ushort FontWidthPixel;
    private ushort FontSize;

	public Image BackgroundImage;
    public Image splashscreen;
    public Image copyrights;
    public Image guidancescreen;
    public Image errorimage;

    /// <summary>
    /// Set by UnLoadModel after it unloads all bundles.
    /// </summary>
    private static bool isUnloaded;


	/// <summary>
	/// Coroutine started by loginCheck. It waits for the POST, maps the STATUS response header to a
	/// message or a scene change, and otherwise falls through to load SelectionColleges.
	/// </summary>
	private IEnumerator post_data(UnityEngine.WWW www )
    {

            // Yielding a WWW suspends until the request completes; the loop below only waits
            // further if it somehow is not done.
            yield return www;
            while (!www.isDone)
                yield return null;

            // Keeps the transport error text, so if the header checks below throw, the catch shows
            // this text through Update.
            message = www.error;
            try {
                if (www.responseHeaders.ToString() == "")
                    offline = true;

                resp = www.responseHeaders.ToString();

                // Branches test the status line by substring, in order, and only the first match
                // applies. For example, "HTTP/1.1 403 Forbidden" skips 500 and 400 and sets the
                // expiry message. 201 and 200 both reveal the background and load the next scene.
                if (www.responseHeaders["STATUS"].IndexOf("500") >-1)
                {
                    message = "Invalid Username or Password";
                    erred = true;
                }

                else if (www.responseHeaders["STATUS"].IndexOf("400") > -1)
                {
                    message = "Maximum number of seat used.\nPlease contact admin";
                    erred = true;
                }

                else if (www.responseHeaders["STATUS"].IndexOf("403") > -1)
                {
                    message = "Your subscription has expired!\nPlease contact admin ";
                    erred = true;
                }

                else if (www.responseHeaders["STATUS"].IndexOf("201") > -1)
                {
                    
                    BackgroundImage.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
                    SceneManager.LoadScene("SelectionColleges");
                }

                
                else if (www.responseHeaders["STATUS"].IndexOf("200") > -1)
                {
                    BackgroundImage.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
                    SceneManager.LoadScene("SelectionColleges");
                }

                // Checked after the status branches, so this body text still sets erred even when
                // a 200 or 201 branch has already requested the scene load.
                if (www.text.IndexOf("Invalid hardware id")>-1)
                {
                    message = "Maximum number of seat used.\nPlease contact admin";
                    erred = true;
                }

            }
            catch
            {
                // A response with no STATUS key throws on the dictionary lookup and lands here,
                // leaving message as the transport error.
                erred = true;
               
            }

            // Non-short-circuit & evaluates all three flags. Any response that produced no error,
            // including statuses not matched above, loads SelectionColleges.
            if(!offline & logincheck & !erred)
            {
                    BackgroundImage.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
                    SceneManager.LoadScene("SelectionColleges");
            }

    }
        
    
	/// <summary>
	/// Deletes every row in Users, removing the stored token, so on the next launch loginCheck has
	/// no token row to read. Then it opens the Login scene.
	/// </summary>
	public void OnSignoutClick()
	{
        filepath = Application.persistentDataPath+"/"+databaseName;
        connection = "URI=file:"+filepath;
        Debug.Log("Signing out!");
		try
	    	{
		        dbcon = new SqliteConnection ();
		        dbcon.ConnectionString = "Data Source = " + filepath + ";";
		        dbcon.Open();
		        dbcmd = dbcon.CreateCommand ();
		        dbcmd.CommandText = "DELETE FROM Users";
		        // ExecuteReader runs the DELETE; the returned reader is closed at once so the
		        // connection can close.
		        dbcmd.ExecuteReader ().Close ();
		        dbcon.Close ();
				SceneManager.LoadScene("Login");
		    }
	    	catch(Exception e) 
		   {
		        Debug.Log(string.Format("{0} exception caught.", e));
		        Debug.Log(e);
		        Debug.Log("Error in database!!!!!!!");
		   }
	}


	public string GettingIMEINbr()
	
	{	
		// The hardware id sent with the token is Unity's device identifier, returned unchanged.
		String stringToShow = SystemInfo.deviceUniqueIdentifier;
		// Remove(0,25) throws ArgumentOutOfRangeException if the identifier has fewer than 25
		// characters.
		String test = stringToShow.Remove(0,25);

		return stringToShow;
	}



	/// <summary>
	/// Returns the characters of toFind from 8 past the first match of element up to, but not
	/// including, the last two. For example, toFind "KEY:1234567890XY" and element "KEY" give index
	/// 8, copy characters 8 to 13, and return "567890". If element is absent, IndexOf gives -1, so
	/// copying starts at index 7.
	/// </summary>
	private string getElements(string toFind, string element)
	{
        int index = toFind.IndexOf(element) + 8;
        string what = "";
          
        for(int i=index;i<toFind.Length-2;i++)
        {
           what+=toFind[i];
        }

        return what;
    }


  /// <summary>
  /// Opens the database, reads the value column of the Users row whose Token column equals the
  /// literal 'token', and posts it with the hardware id. The reader is left open; Start closes it
  /// after this returns.
  /// </summary>
  private void loginCheck(){

       dbcon = new SqliteConnection ();
          dbcon.ConnectionString = "Data Source = " + filepath + ";";
          dbcon.Open();
          dbcmd = dbcon.CreateCommand ();
          comtext = "SELECT value FROM Users WHERE Token == " + "'token'";
          dbcmd.CommandText = comtext.ToString();
          reader = dbcmd.ExecuteReader ();

          // Read's result is not checked, so with no matching row the GetString below fails and
          // the exception propagates to Start.
          reader.Read();
                WWWForm form = new WWWForm ();
                var token = reader.GetString (0);
                form.AddField ("token", token);
                string hw_id = GettingIMEINbr ();
                form.AddField ("hw_id", hw_id);
                // The target URL is the check_url entry from streaming assets settings.xml; see
                // getSettings for the expected layout.
                UnityEngine.WWW www = new UnityEngine.WWW ((string)getSettings (Application.streamingAssetsPath + "/settings.xml")["check_url"], form);
                myresponse = post_data (www);
        // The request continues as a coroutine after this method returns; its outcome arrives
        // through the flags read by Update.
        StartCoroutine (myresponse);

  }

 /// <summary>
 /// CrossFadeAlpha tweens the image's CanvasRenderer alpha from its current value, which is why
 /// Start zeroes the alpha first.
 /// </summary>
 void FadeIn(Image image, float duration = 2.0f, float alpha_val = 1)
 {
 	image.CrossFadeAlpha(alpha_val, duration, false);
 }

 void FadeOut(Image image, float duration = 2.0f, float alpha_val = 0)
 {
 	image.CrossFadeAlpha(alpha_val, duration, false);
 }



////////////////////////////////////////////////////////////Start//////////////////////////////

	IEnumerator Start () {

		// Both panels start hidden; only Update reveals them, once a flag is set.
		OfflinePanel.gameObject.SetActive(false);
        ErrorPanel.gameObject.SetActive(false);

        Screen.orientation = ScreenOrientation.LandscapeLeft;
        Debug.developerConsoleVisible = true;
        // Alpha is zeroed on every image so each fade-in starts from fully transparent.
        splashscreen.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        copyrights.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        guidancescreen.GetComponent<CanvasRenderer>().SetAlpha(0.0f);
        BackgroundImage.GetComponent<CanvasRenderer>().SetAlpha(0.0f);

        // Each fade is followed by a wait of the same length so the steps do not overlap. That
        // gives 2+2+2+1.5 = 7.5 seconds before any database work.
        FadeIn(splashscreen);
        yield return new WaitForSeconds(2);
 
        FadeOut(splashscreen);
        yield return new WaitForSeconds(2);

        FadeIn(copyrights);
        yield return new WaitForSeconds(2);
 
        FadeOut(copyrights);
        yield return new WaitForSeconds(1.5f);

   		filepath = Application.persistentDataPath+"/"+databaseName;
        connection = "URI=file:"+filepath;
        // The bundled database is copied only when no working copy exists, so rows written on
        // earlier launches, such as the token, are kept.
        if(!File.Exists(filepath))
        {

            if(Application.platform == RuntimePlatform.Android)
            {
                // On Android, streaming assets sit inside the package and are read through WWW
                // with a jar: URL. The empty loop on the next line blocks the main thread until
                // the read completes.
                UnityEngine.WWW www = new UnityEngine.WWW("jar:file://" + Application.dataPath + "!/assets/"+databaseName);
                while (!www.isDone);
                File.WriteAllBytes(filepath, www.bytes);   
            }
            else
            {
                // On other platforms the bundled file is read directly from the streaming assets
                // folder.
                byte[] bytes = File.ReadAllBytes(Application.streamingAssetsPath + "/"+databaseName);
                File.WriteAllBytes(Application.persistentDataPath + "/"+databaseName, bytes);
            }
        }

		if (Login_Required) {
            // Tables are created first so the Users query in loginCheck has a table to run
            // against.
            VerifyDatabaseSchema();

            try {
                // Only InvalidOperationException is routed to the Login scene; any other exception
                // ends Start here.
                loginCheck ();
            } catch (InvalidOperationException e) {
                SceneManager.LoadScene ("Login");
            }

            // Closes the reader opened by loginCheck; the request started there keeps running in
            // post_data.
            reader.Close ();
        } else {
            r ();
        }
   	}


////////////////////////////////////////////////////////////Start//////////////////////////////
   	void r()
   	{
   		// Date check used when login is not required: it passes on any day up to and including the
   		// constant date. In the same year and month, a present day one past day falls through and
   		// sets the expiry error.
   		const int day=02;
   		const int month=08;
   		const int year=2020;

   		DateTime today = DateTime.Now;
   		int daypresent = today.Day;
   		int monthDateTime= System.Convert.ToInt32(DateTime.Today.Month);

   		// A later year fails at once. An earlier year passes through the second test regardless of
   		// month.
   		if (today.Year <= year) {
            Debug.Log ("pass1");
            if (monthDateTime < month || today.Year < year) {
                Debug.Log ("you pass");
                SceneManager.LoadScene ("SelectionColleges");
                return;
            } else if (monthDateTime == month) {
                if (daypresent <= day) {
                    SceneManager.LoadScene ("SelectionColleges");
                    return;
                }
            }
        }
        erred = true;
        message = "Your Subscription has Expired";
   	}

	void Update () {
		// The panel is activated before the lookup because GameObject.Find returns only active
		// objects.
		if(offline){
           OfflinePanel.gameObject.SetActive(true);
           GameObject.Find("errorText").GetComponentInChildren<Text>().text = "You are offline.\nPlease check your connection \nand restart the application";
       }

    
        // Runs every frame while erred is set, so the panels and the text are reapplied each
        // frame.
        if(erred){
           OfflinePanel.gameObject.SetActive(true);
          ErrorPanel.gameObject.SetActive(true);
          GameObject.Find("errorText").GetComponentInChildren<Text>().text = message;
        }

        // Swaps the exact transport error string for a longer hint and hides the error panel. The
        // erred branch above sets both again on the next frame.
        if(ErrorPanel.gameObject.activeSelf && string.Equals("Cannot connect to destination host", GameObject.Find("errorText").GetComponentInChildren<Text>().text))
        {
          	ErrorPanel.gameObject.SetActive(false);
  	      	GameObject.Find("errorText").GetComponentInChildren<Text>().text = "Cannot connect to destination host.\nPlease check your connection \nand restart the application";
        }
   	}

	/// <summary>
	/// Creates the Users and armodels tables if they are absent, so a database copied from the
	/// bundle has the schema either way; running it again changes nothing. The connection is closed
	/// at the end, and loginCheck opens its own.
	/// </summary>
	private void VerifyDatabaseSchema()
	{
		dbcon = new SqliteConnection ();
        dbcon.ConnectionString = "Data Source = " + filepath + ";";
        dbcon.Open();
        dbcmd = dbcon.CreateCommand ();
        comtext = "CREATE TABLE if not exists Users(PersonID int,LastName varchar(255),FirstName varchar(255),Token varchar(255),value varchar(255),City varchar(255))";
        dbcmd.CommandText = comtext;
        reader = dbcmd.ExecuteReader ();
        reader.Close ();

		dbcmd = dbcon.CreateCommand ();
		comtext = "create table if not exists armodels(id integer not null primary key autoincrement unique, modelName text, modelData text, lastUpdated text, modelModifiedLocal text, modelModifiedServer text, allowed integer, locale string, category text, bundleLink text)";
		dbcmd.CommandText = comtext;
        reader = dbcmd.ExecuteReader ();
        reader.Close ();
        dbcon.Close ();
	}


	/// <summary>
	/// Reads key/value pairs from a settings XML file into a Hashtable. For example,
	/// &lt;Settings&gt;&lt;add key="check_url" value="..."/&gt;&lt;/Settings&gt; gives
	/// settings["check_url"]. A missing file returns an empty table.
	/// </summary>
	Hashtable getSettings(string path)
	{
		Hashtable settings = new Hashtable();
		if(File.Exists(path))
		{
			StreamReader sr = new StreamReader (new FileStream (path, FileMode.Open, FileAccess.Read, FileShare.Read));
			XmlDocument librariesXml = new XmlDocument();
			// With no resolver, external resources referenced by the document are not fetched.
			librariesXml.XmlResolver = null;
			string xmlcontent = sr.ReadToEnd();
			// Close this, sicne we are done reading
			sr.Close();
			// Load the string XML context.
			librariesXml.LoadXml(xmlcontent);

			// Loop over the root node childeren nodes, and find the settings node
			foreach(XmlNode Libraries in librariesXml.ChildNodes){
				// Only top-level Settings elements are searched, and only their add children are
				// read.
				if(Libraries.Name.Equals("Settings")){
					// Get all the individual add nodes, and add them to the settings.
					foreach(XmlNode LIB in Libraries.ChildNodes)
					{
						if(LIB.Name.Equals("add"))
						{
							// Hashtable.Add throws ArgumentException on a duplicate key. A missing
							// key or value attribute throws NullReferenceException.
							settings.Add(LIB.Attributes["key"].Value, LIB.Attributes["value"].Value);
						}
					}
				}	
			}
		}
		return settings;
	}

	/// <summary>
	/// Holds one armodels row: the model name, its parsed modelData JSON, and that JSON's
	/// GUI_Fields and Model_Field subnodes.
	/// </summary>
	public class ArModelClass
    {
        public string ModelName;
        public JSONNode GUIFields, ModelField, modelParameter;
    }

    /// <summary>
    /// Looks up a model by name with a bound parameter and returns only the first matching row. If
    /// no row matches, every field of the result stays null.
    /// </summary>
    public static ArModelClass GetArModelInfo(string ModelName)
	{
        string filepath = Application.persistentDataPath+"/"+"synorixar001.db";
   		// Assigns the shared static dbcon, replacing any connection an instance method stored
   		// there.
   		dbcon = new SqliteConnection ();
        dbcon.ConnectionString = "Data Source = " + filepath + ";";
        dbcon.Open();                
        IDbCommand dbcmd = dbcon.CreateCommand ();
        dbcmd.CommandText = "SELECT modelName, modelData FROM armodels WHERE modelName = @modelName;";
        IDbDataParameter modelNameParam = dbcmd.CreateParameter ();
        modelNameParam.ParameterName = "@modelName";
        modelNameParam.Value = ModelName.ToString();
        dbcmd.Parameters.Add (modelNameParam);
        IDataReader reader = dbcmd.ExecuteReader ();
        ArModelClass Modelinfo = new ArModelClass();
        while (reader.Read())
        {
            	Modelinfo.ModelName = reader.GetString(0);
            	Modelinfo.modelParameter = JSON.Parse(reader.GetString(1));

            	Modelinfo.GUIFields = Modelinfo.modelParameter["GUI_Fields"];
            	Modelinfo.ModelField = Modelinfo.modelParameter["Model_Field"];
            break;
        }
	    reader.Close();
	    dbcon.Close();

	    return Modelinfo;
    }

    /// <summary>
    /// If the object named by the first Model_Field entry exists, unloads every loaded asset bundle
    /// while keeping objects already loaded from them, then destroys that object. If it is absent,
    /// nothing is unloaded.
    /// </summary>
    public static void UnLoadModel(string bundleName, JSONNode modelParameter) {

        JSONNode modelFields = modelParameter["Model_Field"];
        if (GameObject.Find(modelFields[0]["Model_Name"]) != null)
        {
            AssetBundle.UnloadAllAssetBundles(false); 
             isUnloaded = true;
            Destroy(GameObject.Find(modelFields[0]["Model_Name"]));
        }
    }

    /// <summary>
    /// Runs all its work in its first step: it either rescales an existing model or loads the
    /// bundle, creates and positions the model under ImageTarget, then attaches animation clips and
    /// audio. The bundleName argument is replaced by the Bundle_Name value from modelParameter.
    /// </summary>
    public static IEnumerator LoadInitialModels(string bundleName,JSONNode modelParameter)         // Using Bundlle Name as i/p for Loading the Bundle
    {
    	bundleName = modelParameter["Bundle_Name"];
        if (Application.platform == RuntimePlatform.Android)
        {
            // Android
            JSONNode modelFields = modelParameter["Model_Field"];

            // If the model already exists, only its scale is reapplied; no bundle is loaded.
            if(GameObject.Find(modelFields[0]["Model_Name"]) != null){
            clone = GameObject.Find(modelFields[0]["Model_Name"]);
            clone.name = modelFields[0]["Model_Name"];
            clone.transform.localScale = new Vector3(float.Parse(modelFields[0]["Scale"]), float.Parse(modelFields[0]["Scale"]), float.Parse(modelFields[0]["Scale"]));
        } else {
            bundle = AssetBundle.LoadFromFile("jar:file://" + Application.dataPath + "!/assets/" + bundleName);
            if (bundle) {
                JSONNode fieldInfos = modelParameter["GUI_Fields"];

                GameObject ImageTarget = GameObject.Find("ImageTarget");
                // ImageTarget takes the model's Location and Rotation, and its scale is reset to
                // 1.
                ImageTarget.transform.localPosition = new Vector3(float.Parse(modelFields[0]["Location"][0]),float.Parse(modelFields[0]["Location"][1]),float.Parse(modelFields[0]["Location"][2]));
                ImageTarget.transform.localEulerAngles = new Vector3(float.Parse(modelFields[0]["Rotation"][0]), float.Parse(modelFields[0]["Rotation"][1]), float.Parse(modelFields[0]["Rotation"][2]));
                ImageTarget.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
      
                // The loop starts at 1, so GUI_Fields entry 0 is never read. The model is created
                // on the first pass only, because after renaming, Find succeeds on later passes.
                for (int i = 1; i < fieldInfos.Count; i++ ){
              		if (!GameObject.Find(modelFields[0]["Model_Name"])) {
              			//object creation
                        GameObject anotherClone = (GameObject)bundle.LoadAsset(modelFields[0]["Model_Name"]);

                        if (anotherClone != null)
                            Instantiate(anotherClone);
                        // Instantiate names the copy with a "(Clone)" suffix. It is found under
                        // that name and renamed back to Model_Name so later Find calls match.
                        clone = GameObject.Find(modelFields[0]["Model_Name"] + "(Clone)");
                        clone.name = modelFields[0]["Model_Name"];
                        clone.transform.parent = ImageTarget.transform;
                        clone.transform.localPosition = new Vector3(float.Parse(modelFields[0]["Location"][0]), float.Parse(modelFields[0]["Location"][1]), float.Parse(modelFields[0]["Location"][2]));
                        clone.transform.localEulerAngles = new Vector3(float.Parse(modelFields[0]["Rotation"][0]), float.Parse(modelFields[0]["Rotation"][1]), float.Parse(modelFields[0]["Rotation"][2]));
                        clone.transform.localScale = new Vector3(float.Parse(modelFields[0]["Scale"]), float.Parse(modelFields[0]["Scale"]), float.Parse(modelFields[0]["Scale"]));
                        clone.AddComponent<MeshRenderer>();
                        clone.GetComponent<MeshRenderer>().enabled = true;

                       	// Each model ends up with exactly one Animation component, and at least
                       	// one AudioSource, neither playing on its own.
                       	if(clone.GetComponent<Animation>()) {
                            clone.GetComponent<Animation>().playAutomatically = false;
                        } else {
                            Animation initialAnim = clone.AddComponent<Animation>();
                            initialAnim.playAutomatically = false;
                        }

                        if (clone.GetComponent<AudioSource>()) {
                            clone.GetComponent<AudioSource>().playOnAwake = false;
                        } else {
                            AudioSource initialAudio = clone.AddComponent<AudioSource>();
                            initialAudio.playOnAwake = false;
                            }

              		}
                  		// Each non-empty Animation entry is loaded from the bundle and added under
                  		// its own name, so it can later be played by that name.
                  		for (int j = 0;j<fieldInfos[i]["animation"].Count;j++) {
                            if(fieldInfos[i]["animation"][j]["Animation"].ToString() !="" ) {
                                Debug.Log("anim clip " + fieldInfos[i]["animation"][j]["Animation"]);
	                            AnimationClip animationClip = (AnimationClip) bundle.LoadAsset(fieldInfos[i]["animation"][j]["Animation"]);
	                                clone.GetComponent<Animation>().playAutomatically = false;
	                                if (animationClip)
	                                {
	                                    clone.GetComponent<Animation>().AddClip(animationClip, fieldInfos[i]["animation"][j]["Animation"]);
	                                    clone.GetComponent<Animation>().playAutomatically = false;
	                                }
                            	}
                            }     	
                	}
                // Adds one extra AudioSource for each non-empty Audio entry across all fields.
                for (int i = 1; i < fieldInfos.Count; i++) {                    
	                    for (int j = 0; j< fieldInfos[i]["animation"].Count;j++) {                                                        
	                            if(fieldInfos[i]["animation"][j]["Audio"].ToString() !="") {
	                                AudioSource audio = clone.AddComponent<AudioSource>();
	                                audio.playOnAwake = false;
                            }
                        }
                    }
					// Audio sources are collected from the object named in the first animation
					// entry of field 1.
					AudioSource[] audios = GameObject.Find (fieldInfos [1] ["animation"] [0] ["Model_Name"]).GetComponents<AudioSource> ();
					for (int i = 1; i < fieldInfos.Count; i++) {
                        for (int j = 0; j < fieldInfos[i]["animation"].Count;j++) {
                            if(fieldInfos[i]["animation"][j]["Audio"].ToString() != "") {
                            	AudioClip audioClip = (AudioClip) bundle.LoadAsset(fieldInfos[i]["animation"][j]["Audio"]);
                            	// The source index depends on the field, not the entry. With one
                            	// audio entry in each of fields 1 and 2, their clips go to
                            	// audios[0] and audios[1]. A second entry in the same field
                            	// overwrites that field's clip.
                            	audios [i - 1].clip = audioClip;
                            }
                        }
                    }
            	}
        	}
        } else {
            // IOS
            JSONNode modelFields = modelParameter["Model_Field"];

            // Same steps as the Android branch; only the bundle path differs, read directly from
            // the streaming assets folder. This branch runs on every platform other than Android.
            if(GameObject.Find(modelFields[0]["Model_Name"]) != null){
            clone = GameObject.Find(modelFields[0]["Model_Name"]);
            clone.name = modelFields[0]["Model_Name"];
            clone.transform.localScale = new Vector3(float.Parse(modelFields[0]["Scale"]), float.Parse(modelFields[0]["Scale"]), float.Parse(modelFields[0]["Scale"]));
        } else {
        	//Code to change  for IOS is just the bundle leading file path.
            bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath+"/"+ bundleName);
            if (bundle) {
                JSONNode fieldInfos = modelParameter["GUI_Fields"];

                GameObject ImageTarget = GameObject.Find("ImageTarget");
                ImageTarget.transform.localPosition = new Vector3(float.Parse(modelFields[0]["Location"][0]),float.Parse(modelFields[0]["Location"][1]),float.Parse(modelFields[0]["Location"][2]));
                ImageTarget.transform.localEulerAngles = new Vector3(float.Parse(modelFields[0]["Rotation"][0]), float.Parse(modelFields[0]["Rotation"][1]), float.Parse(modelFields[0]["Rotation"][2]));
                ImageTarget.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
      
                for (int i = 1; i < fieldInfos.Count; i++ ){
              		if (!GameObject.Find(modelFields[0]["Model_Name"])) {
              			//object creation
                        GameObject anotherClone = (GameObject)bundle.LoadAsset(modelFields[0]["Model_Name"]);

                        if (anotherClone != null)
                            Instantiate(anotherClone);
                        clone = GameObject.Find(modelFields[0]["Model_Name"] + "(Clone)");
                        clone.name = modelFields[0]["Model_Name"];
                        clone.transform.parent = ImageTarget.transform;
                        clone.transform.localPosition = new Vector3(float.Parse(modelFields[0]["Location"][0]), float.Parse(modelFields[0]["Location"][1]), float.Parse(modelFields[0]["Location"][2]));
                        clone.transform.localEulerAngles = new Vector3(float.Parse(modelFields[0]["Rotation"][0]), float.Parse(modelFields[0]["Rotation"][1]), float.Parse(modelFields[0]["Rotation"][2]));
                        clone.transform.localScale = new Vector3(float.Parse(modelFields[0]["Scale"]), float.Parse(modelFields[0]["Scale"]), float.Parse(modelFields[0]["Scale"]));
                        clone.AddComponent<MeshRenderer>();
                        clone.GetComponent<MeshRenderer>().enabled = true;

                       	if(clone.GetComponent<Animation>()) {
                            clone.GetComponent<Animation>().playAutomatically = false;
                        } else {
                            Animation initialAnim = clone.AddComponent<Animation>();
                            initialAnim.playAutomatically = false;
                        }

                        if (clone.GetComponent<AudioSource>()) {
                            clone.GetComponent<AudioSource>().playOnAwake = false;
                        } else {
                            AudioSource initialAudio = clone.AddComponent<AudioSource>();
                            initialAudio.playOnAwake = false;
                            }

              		}
                  		for (int j = 0;j<fieldInfos[i]["animation"].Count;j++) {
                            if(fieldInfos[i]["animation"][j]["Animation"].ToString() !="" ) {
                                Debug.Log("anim clip " + fieldInfos[i]["animation"][j]["Animation"]);
	                            AnimationClip animationClip = (AnimationClip) bundle.LoadAsset(fieldInfos[i]["animation"][j]["Animation"]);
	                                clone.GetComponent<Animation>().playAutomatically = false;
	                                if (animationClip)
	                                {
	                                    clone.GetComponent<Animation>().AddClip(animationClip, fieldInfos[i]["animation"][j]["Animation"]);
	                                    clone.GetComponent<Animation>().playAutomatically = false;
	                                }
                            	}
                            }     	
                	}
                for (int i = 1; i < fieldInfos.Count; i++) {                    
	                    for (int j = 0; j< fieldInfos[i]["animation"].Count;j++) {                                                        
	                            if(fieldInfos[i]["animation"][j]["Audio"].ToString() !="") {
	                                AudioSource audio = clone.AddComponent<AudioSource>();
	                                audio.playOnAwake = false;
                            }
                        }
                    }
					AudioSource[] audios = GameObject.Find (fieldInfos [1] ["animation"] [0] ["Model_Name"]).GetComponents<AudioSource> ();
					for (int i = 1; i < fieldInfos.Count; i++) {
                        for (int j = 0; j < fieldInfos[i]["animation"].Count;j++) {
                            if(fieldInfos[i]["animation"][j]["Audio"].ToString() != "") {
                            	AudioClip audioClip = (AudioClip) bundle.LoadAsset(fieldInfos[i]["animation"][j]["Audio"]);
                            	audios [i - 1].clip = audioClip;
                            }
                        }
                    }
            	}
        	}
        }    
        // A single yield ends the coroutine one frame after it starts.
        yield return null;
    }
}
