/*
 * Static helpers shared across the game: small math and randomness routines, iTween arc animations
 * for projectiles and enemies, layer and string utilities, an index-shifting text cipher, SHA-1
 * hex hashing, and local storage of purchase transactions. The transaction helpers work as a set
 * around one file, inapp.txt under Application.persistentDataPath. PrepareTransactionJson turns
 * KCTransactionModel objects into a JSON array string. SaveTransactionsLocally writes that string
 * and stores its salted hash in PlayerPrefs, and GetLocalTransactions reads the file back into
 * KCTransactionModel objects. No method keeps state between calls except through that file,
 * PlayerPrefs and the global iTween default ease type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

public class Utility
{
    //Add all the static function here that are to be used globally
    //Don not write any getter, setter or any normal methods
    //All methods in this class are static
    public Utility()
    {
    }

    //Utility functions
    public static int Factorial(int number)
    {
        // Any input of 1 or less, negatives included, returns 1. An int holds the result only up
        // to 12! = 479001600, so larger inputs do not give the true factorial.
        if (number <= 1)														//Recursion base cases
        {
            return 1;
        }

        return number * Factorial(number - 1);		//Recursive formula for calculating fatorial
    }

    //Gives random true or false
    public static bool GetTrueWithProbability(int Percentage)
    {
        // Range with int arguments excludes the upper bound, so randomPercent is 0–99. A
        // Percentage of 30 returns true for the 30 values 0–29, a Percentage of 0 or less never
        // returns true, and 100 or more always does.
        int randomPercent = UnityEngine.Random.Range(0, 100);

        if (randomPercent < Percentage)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds every element and then divides by Count. An empty list gives 0f/0, which is NaN rather
    /// than an exception.
    /// </summary>
    public static float Average(List<float> list)
    {
        float sum = 0f;

        foreach (float f in list)
        {
            sum += f;
        }

        return sum / list.Count;
    }

    /// <summary>
    /// Places the object at startPosition with initialRotationAngle, then runs a rotation tween and
    /// a path tween of the same duration, so both finish together. The optional completion callback
    /// is attached only to the path tween.
    /// </summary>
    public static void AnimateProjectile(GameObject projectile, Vector3 startPosition, Vector3 finalPosition, Vector3 initialRotationAngle, Vector3 finalRotationAngle, float timePerUnitDistance, GameObject onCompleteTarget, string callbackMethodName, iTween.EaseType easeType = iTween.EaseType.easeOutQuad, float heightFactor = 1f)
    {
        projectile.transform.position = startPosition;
        projectile.transform.rotation = Quaternion.Euler(initialRotationAngle);

        Hashtable rotateHashTable = new Hashtable();

        // Only the horizontal gap is measured, so a difference in y never changes the duration.
        float distance = Mathf.Abs(startPosition.x - finalPosition.x);    //Not accurate, should be sqrt((x2-x1)^2, (y2-y1)^2)

        // The gap is compressed around 0.68, and anything above that is divided by 3.1. For a gap
        // of 3.78, (3.78 − 0.68) / 3.1 + 0.68 = 1.68, so the tween lasts 1.68 ×
        // timePerUnitDistance. A gap of exactly 0.68 is unchanged, and a gap of 0 becomes about
        // 0.46.
        float modifiedDistance = distance - (0.68f);
        modifiedDistance = modifiedDistance / 3.1f;
        distance = modifiedDistance + (0.68f);								//Adjusting time to distance covered

        rotateHashTable.Add("time", timePerUnitDistance * distance);
        rotateHashTable.Add("rotation", finalRotationAngle);
        rotateHashTable.Add("easetype", easeType);

        Hashtable moveHashTable = new Hashtable();
        // Four temporary GameObjects serve as waypoints for iTween's path, and each is given
        // SM_DestroyThisTimedCS with destroyTime 5.
        Transform pathPoint1 = (new GameObject()).transform;
        pathPoint1.gameObject.AddComponent<SM_DestroyThisTimedCS>();
        pathPoint1.gameObject.GetComponent<SM_DestroyThisTimedCS>().destroyTime = 5;
        // The three intermediate waypoints sit at one quarter, one half and three quarters of the
        // straight line. They are raised by |dx| / (10 × heightFactor), |dx| / (6.67 ×
        // heightFactor) and |dx| / (10 × heightFactor) to form an arc. With dx = 10 and
        // heightFactor 1 the lifts are 1, 1.5 and 1; a larger heightFactor flattens the arc, and
        // all three keep the start z.
        pathPoint1.position = new Vector3((3 * startPosition.x + finalPosition.x) / 4, (3 * startPosition.y + finalPosition.y) / 4 + Mathf.Abs((startPosition.x - finalPosition.x) / (10 * heightFactor)), startPosition.z);

        Transform pathPoint2 = (new GameObject()).transform;
        pathPoint2.gameObject.AddComponent<SM_DestroyThisTimedCS>();
        pathPoint2.gameObject.GetComponent<SM_DestroyThisTimedCS>().destroyTime = 5;
        pathPoint2.position = new Vector3((startPosition.x + finalPosition.x) / 2, (startPosition.y + finalPosition.y) / 2 + Mathf.Abs((startPosition.x - finalPosition.x) / (6.66666667f * heightFactor)), startPosition.z);

        Transform pathPoint3 = (new GameObject()).transform;
        pathPoint3.gameObject.AddComponent<SM_DestroyThisTimedCS>();
        pathPoint3.gameObject.GetComponent<SM_DestroyThisTimedCS>().destroyTime = 5;
        pathPoint3.position = new Vector3((startPosition.x + 3 * finalPosition.x) / 4, (startPosition.y + 3 * finalPosition.y) / 4 + Mathf.Abs((startPosition.x - finalPosition.x) / (10 * heightFactor)), startPosition.z);

        Transform pathPoint4 = (new GameObject()).transform;
        pathPoint4.gameObject.AddComponent<SM_DestroyThisTimedCS>();
        pathPoint4.gameObject.GetComponent<SM_DestroyThisTimedCS>().destroyTime = 5;
        // The last waypoint is the exact target, so the path ends on finalPosition including its
        // z.
        pathPoint4.position = finalPosition;

        moveHashTable.Add("time", timePerUnitDistance * distance);
        moveHashTable.Add("path", new Transform[] { pathPoint1, pathPoint2, pathPoint3, pathPoint4 });
        moveHashTable.Add("easetype", easeType);

        // The completion callback is registered only when a target is given. With a null target,
        // callbackMethodName is ignored.
        if (onCompleteTarget != null)
        {
            moveHashTable.Add("oncompletetarget", onCompleteTarget);
            moveHashTable.Add("oncomplete", callbackMethodName);
        }


        // Changes iTween's global default ease for every later tween that does not set its own
        // easetype, such as those in WaveUIAnimations.MoveDown. The two tweens here pass easeType
        // explicitly.
        iTween.Defaults.easeType = iTween.EaseType.linear;
        iTween.RotateTo(projectile, rotateHashTable);
        iTween.MoveTo(projectile, moveHashTable);
    }
    /// <summary>
    /// Uses the same placement, arc waypoints and tweens as AnimateProjectile, but the duration is
    /// timePerUnitDistance × |dx| with no compression. A gap of 3.78 gives 3.78 ×
    /// timePerUnitDistance, and equal x coordinates give a duration of zero.
    /// </summary>
    public static void AnimateEnemy(GameObject projectile, Vector3 startPosition, Vector3 finalPosition, Vector3 initialRotationAngle, Vector3 finalRotationAngle, float timePerUnitDistance, GameObject onCompleteTarget, string callbackMethodName, iTween.EaseType easeType = iTween.EaseType.easeOutQuad, float heightFactor = 1f)
    {
        projectile.transform.position = startPosition;
        projectile.transform.rotation = Quaternion.Euler(initialRotationAngle);

        Hashtable rotateHashTable = new Hashtable();

        float distance = Mathf.Abs(startPosition.x - finalPosition.x);    //Not accurate, should be sqrt((x2-x1)^2, (y2-y1)^2)

        rotateHashTable.Add("time", timePerUnitDistance * distance);
        rotateHashTable.Add("rotation", finalRotationAngle);
        rotateHashTable.Add("easetype", easeType);

        Hashtable moveHashTable = new Hashtable();
        Transform pathPoint1 = (new GameObject()).transform;
        pathPoint1.gameObject.AddComponent<SM_DestroyThisTimedCS>();
        pathPoint1.gameObject.GetComponent<SM_DestroyThisTimedCS>().destroyTime = 5;
        pathPoint1.position = new Vector3((3 * startPosition.x + finalPosition.x) / 4, (3 * startPosition.y + finalPosition.y) / 4 + Mathf.Abs((startPosition.x - finalPosition.x) / (10 * heightFactor)), startPosition.z);

        Transform pathPoint2 = (new GameObject()).transform;
        pathPoint2.gameObject.AddComponent<SM_DestroyThisTimedCS>();
        pathPoint2.gameObject.GetComponent<SM_DestroyThisTimedCS>().destroyTime = 5;
        pathPoint2.position = new Vector3((startPosition.x + finalPosition.x) / 2, (startPosition.y + finalPosition.y) / 2 + Mathf.Abs((startPosition.x - finalPosition.x) / (6.66666667f * heightFactor)), startPosition.z);

        Transform pathPoint3 = (new GameObject()).transform;
        pathPoint3.gameObject.AddComponent<SM_DestroyThisTimedCS>();
        pathPoint3.gameObject.GetComponent<SM_DestroyThisTimedCS>().destroyTime = 5;
        pathPoint3.position = new Vector3((startPosition.x + 3 * finalPosition.x) / 4, (startPosition.y + 3 * finalPosition.y) / 4 + Mathf.Abs((startPosition.x - finalPosition.x) / (10 * heightFactor)), startPosition.z);

        Transform pathPoint4 = (new GameObject()).transform;
        pathPoint4.gameObject.AddComponent<SM_DestroyThisTimedCS>();
        pathPoint4.gameObject.GetComponent<SM_DestroyThisTimedCS>().destroyTime = 5;
        pathPoint4.position = finalPosition;

        moveHashTable.Add("time", timePerUnitDistance * distance);
        moveHashTable.Add("path", new Transform[] { pathPoint1, pathPoint2, pathPoint3, pathPoint4 });
        moveHashTable.Add("easetype", easeType);

        if (onCompleteTarget != null)
        {
            moveHashTable.Add("oncompletetarget", onCompleteTarget);
            moveHashTable.Add("oncomplete", callbackMethodName);
        }


        iTween.Defaults.easeType = iTween.EaseType.linear;
        iTween.RotateTo(projectile, rotateHashTable);
        iTween.MoveTo(projectile, moveHashTable);
    }

    /// <summary>
    /// Sets the layer on obj first and then recurses depth-first into every child, so the whole
    /// hierarchy below obj ends up on newLayer.
    /// </summary>
    public static void SetLayerRecursively(GameObject obj, int newLayer)
    {
        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
    /// <summary>
    /// Reads the Android Settings.Secure value through Unity's JNI bridge, using the current
    /// activity's content resolver. The AndroidJava calls need the Android player, and the returned
    /// id is also written to the log.
    /// </summary>
    public static string GetAndroidId()
    {
        //Make a reference to the unity player object
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        //Find who's the active activity
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        //Find the content resolver for our application
        //The content resolver is basically an API made by Google to discriminate the settings shared between apps
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

        //Find the settings that we are looking for
        AndroidJavaClass secureSettings = new AndroidJavaClass("android.provider.Settings$Secure");

        //Call the method that gives the android id
        string android_id = secureSettings.CallStatic<string>("getString", contentResolver, "android_id");
        Debug.Log("Android Id : " + android_id);

        return android_id;
    }
    public static string SplitCamelCase(string input)
    {
        // Puts a space before every capital letter, and Trim removes the one added at the very
        // start. "WaveHero" becomes "Wave Hero", and consecutive capitals are each split, so
        // "UIPanel" becomes "U I Panel".
        return Regex.Replace(input, "([A-Z])", " $1").Trim();
    }

    /// <summary>
    /// These are thin wrappers over System.IO.File; writing creates or fully replaces the target
    /// file.
    /// </summary>
    public static void WriteAllText(string path, string contents)
    {
        File.WriteAllText(path, contents);
    }
    public static string ReadAllText(string path)
    {
        return File.ReadAllText(path);
    }
    public static string CleanString(string text)
    {

        // Lowercasing first lets the pattern keep only a–z and whitespace. Digits, punctuation and
        // accented letters are removed, so "Hello, World 2!" becomes "hello world ".
        text = text.ToLower();
        Regex regex = new Regex("[^a-z\\s]*");
        text = regex.Replace(text, System.String.Empty);

        return text;
    }
    /// <summary>
    /// Shifts each character up by its own index and keeps the low 8 bits, so every output char is
    /// in 0–255. For example, "AB" becomes 'A'+0 and 'B'+1, which is "AC". Decrypt undoes this for
    /// characters below 256.
    /// </summary>
    public static string Encrypt(string plainText)
    {
        string cipherText = System.String.Empty;

        for (int index = 0; index < plainText.Length; index++)
            cipherText += (char)((plainText[index] + index) % 256);

        return cipherText;
    }
    public static string Decrypt(string cipherText)
    {
        string plainText = System.String.Empty;

        for (int index = 0; index < cipherText.Length; index++)
            plainText += (char)((cipherText[index] + (index/256+1)*256 - index) % 256);

        return plainText;
    }
    public static string GetDocumentPath(string fileName)
    {
        string fullPath = System.String.Empty;
        // Joins fileName onto Application.persistentDataPath with "/"; that folder is the app's
        // writable storage.
        fullPath = Application.persistentDataPath + "/" + fileName;
        return fullPath;
    }
    public static string PrepareTransactionJson(ArrayList transArray)
    {
        // Builds a JSON array by string concatenation. A comma goes before every object except the
        // first, which is found by checking whether anything follows the opening bracket; an empty
        // list yields "[]". Each element is cast to KCTransactionModel, and reward is written as
        // an unquoted number.
        string json = "[";
        foreach (KCTransactionModel transaction in transArray)
        {
            if (json != "[")
                json = json + ",";
            json = json + "{\"productId\": \"" + transaction.GetProductIdentifier() + "\",";
            json = json + "\"transactionId\": \"" + transaction.GetTransactionId() + "\",";
            json = json + "\"receipt\": \"" + transaction.GetBase64EncodedTransactionReceipt() + "\",";
            json += "\"reward\": " + transaction.GetRewardAmount() + "}";
        }
        json = json + "]";
        return json;
    }
    public static void SaveTransactionsLocally(string data)
    {
        // Records SHA1_Sum of the exact string passed in, under the PlayerPrefs key
        // "TransactionSHA-1Hash".
        string sha1Hash = SHA1_Sum(data);
        PlayerPrefs.SetString("TransactionSHA-1Hash", sha1Hash);

        string fullPath = GetDocumentPath("inapp.txt");
        // Empty, null and the literal "undefined" are refused, so an existing inapp.txt is never
        // overwritten with them. Any other string replaces the whole file.
        if (data != String.Empty && data != null && data != "undefined")
            File.WriteAllText(fullPath, data);
        else
            Debug.Log("In Save Transaction Method.. but data corrupted didnt overwrite");
    }
    public static string SHA1_Sum(string unhashed)
    {
        // Hashes the UTF-8 bytes of the input followed by a fixed salt, then renders the 20-byte
        // SHA-1 digest as 40 lowercase hex characters.
        System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
        string salt = "SALT_PLACEHOLDER";
        byte[] bytes = encoding.GetBytes(unhashed + salt);
        System.Security.Cryptography.SHA1CryptoServiceProvider sha1sp = new System.Security.Cryptography.SHA1CryptoServiceProvider();
        byte[] hashBytes = sha1sp.ComputeHash(bytes);
        string retVal = System.String.Empty;
        string hex2 = System.String.Empty;
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Convert.ToString(byte, 16) gives lowercase hex without leading zeros, so 0x0A comes
            // back as "a". It is padded to "0a" so every byte stays two characters wide.
            hex2 = System.Convert.ToString(hashBytes[i], 16);
            while (hex2.Length < 2)
            {
                hex2 = '0' + hex2;
            }
            retVal += hex2;
        }
        return retVal;
    }
    public static ArrayList GetLocalTransactions()
    {
        ArrayList localTransactionArray = new ArrayList();
        string fullPath = GetDocumentPath("inapp.txt");

        // Opening with OpenOrCreate and closing at once makes sure the file exists, so ReadAllText
        // below does not fail on a missing file; a newly created file is empty.
        FileStream fileStream = File.Open(fullPath, FileMode.OpenOrCreate);
        fileStream.Close();

        if (fullPath != null && fullPath != String.Empty)
        {
            string txt = System.IO.File.ReadAllText(fullPath);

            // Parses the text in the shape PrepareTransactionJson produces. If data.list is null
            // the count stays 0, and an empty list is returned.
            JSONObject data = new JSONObject(txt);

            List<JSONObject> transactionJSONArray = data.list;
            int transactionsCount = 0;
            if (transactionJSONArray != null)
                transactionsCount = transactionJSONArray.Count;

            for (int i = 0; i < transactionsCount; i++)
            {
                KCTransactionModel transaction = new KCTransactionModel();
                // Each array element is mapped field by field back into a KCTransactionModel, in
                // file order. The numeric reward is truncated to int.
                transaction.SetProductIdentifier(transactionJSONArray[i].GetField("productId").str);
                transaction.SetTransactionId(transactionJSONArray[i].GetField("transactionId").str);
                transaction.SetBase64EncodedTransactionReceipt(transactionJSONArray[i].GetField("receipt").str);
                transaction.SetRewardAmount((int)transactionJSONArray[i].GetField("reward").n);
                localTransactionArray.Add(transaction);
            }
        }
        return localTransactionArray;
    }

    public static bool Contains(int[,] arr, int toFind)
    {
        // Scans row by row over both dimensions and returns at the first match. An array with a
        // zero-length dimension returns false.
        for (int i = 0; i < arr.GetLength(0); i++)
        {
            for (int j = 0; j < arr.GetLength(1); j++)
            {
                if (arr[i, j] == toFind)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
