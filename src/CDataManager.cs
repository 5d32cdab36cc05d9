/*
 * Loads game configuration and level definitions from XML text assets under Resources and serves
 * them through a lazily created single instance. loadGameData must run before loadLevelData,
 * because loadLevelData falls back to the default star thresholds and reads the pack names that
 * loadGameData fills. Levels are grouped six to a pack and stored as CLevel objects inside CPack
 * objects. Saved scores and unlock flags come from PlayerPrefs keys built from pack and level
 * indices. The getters index straight into these arrays, and the shape getters hand out copies.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;

public class CDataManager
{
    /// <summary>
    /// Default star thresholds, taken from the first three entries of the game data file. They are
    /// used for any level file that has no star1, star2 or star3 attribute.
    /// </summary>
    float m_gcStar1;
    float m_gcStar2;
    float m_gcStar3;
    /// <summary>
    /// Pack display names indexed by pack number; loadLevelData reads one entry for each pack it
    /// builds, so this array needs at least that many entries.
    /// </summary>
    static string[] packNames;

    //data storage
    static CPack[] s_packs;

    //additional navigation materials
    string[] m_strPackIcons_1star;
    string[] m_strPackIcons_2star;
    string[] m_strPackIcons_3star;
    string[] m_strPackIcons_unlock;

    /// <summary>
    /// Per-level star thresholds indexed [pack][level], each holding either the level file's own
    /// attribute or the matching default.
    /// </summary>
    float[][] m_fLevelStar1;
    float[][] m_fLevelStar2;
    float[][] m_fLevelStar3;

    //constructors
    private CDataManager()
    {
    }

    private static CDataManager s_instance = null;
    /// <summary>
    /// The first call constructs the instance and later calls return the same object, so all
    /// callers share the loaded data.
    /// </summary>
    public static CDataManager fetch()
    {
        if (s_instance == null)
        {
            s_instance = new CDataManager();
        }

        return s_instance;
    }

    //game loop
    public void update(float dt)
    {
    }

    //initial setup data load
    public void loadGameData()
    {
        TextAsset data = Resources.Load<TextAsset>("Xml/GameData");
        XDocument dataResource = XDocument.Parse(data.text);

        XElement rootElement = dataResource.Root;

        // Nodes() also yields comment and text nodes, so the casts below require the first two
        // child nodes to be elements: the first holds the star defaults and the second holds one
        // element per pack.
        List<XNode> nodes = rootElement.Nodes().ToList();
        List<XElement> subdataList = ((XElement)nodes[0]).Elements().ToList();
        List<XElement> packData = ((XElement)nodes[1]).Elements().ToList();

        // InvariantCulture makes a value such as "0.5" parse the same way on devices whose locale
        // uses a comma decimal separator.
        m_gcStar1 = float.Parse(subdataList[0].Attribute("value").Value, CultureInfo.InvariantCulture);
        m_gcStar2 = float.Parse(subdataList[1].Attribute("value").Value, CultureInfo.InvariantCulture);
        m_gcStar3 = float.Parse(subdataList[2].Attribute("value").Value, CultureInfo.InvariantCulture);

        // Entry i of each array describes pack i, matching the pack index that loadLevelData
        // derives from the file position.
        packNames = new string[packData.Count];
        m_strPackIcons_1star = new string[packData.Count];
        m_strPackIcons_2star = new string[packData.Count];
        m_strPackIcons_3star = new string[packData.Count];

        for (int i = 0; i < packData.Count; i++)
        {
            packNames[i] = packData[i].Attribute("name").Value;
            m_strPackIcons_1star[i] = packData[i].Attribute("icon1Star").Value;
            m_strPackIcons_2star[i] = packData[i].Attribute("icon2Star").Value;
            m_strPackIcons_3star[i] = packData[i].Attribute("icon3Star").Value;
        }
    }

    //startup data load
    public void loadLevelData()
    {
        //parse packs from xml files
        TextAsset[] packResources = Resources.LoadAll<TextAsset>("Xml/Packs");

        // Pack files are grouped six per pack in load order; leftover files past a multiple of six
        // get no pack slot and are not read. For example 20 files give 3 packs, and files 18 and
        // 19 are left out.
        s_packs = new CPack[Mathf.FloorToInt(packResources.Length / 6)];
        // The division is integer division, so the floor happens before Mathf.FloorToInt sees the
        // value; for example, 14 files give 2.
        CLevel[][] levelMatrix = new CLevel[Mathf.FloorToInt(packResources.Length / 6)][];
        m_fLevelStar1 = new float[levelMatrix.Length][];
        m_fLevelStar2 = new float[levelMatrix.Length][];
        m_fLevelStar3 = new float[levelMatrix.Length][];

        for (int i = 0; i < levelMatrix.Length; i++)
        {
            levelMatrix[i] = new CLevel[6];
            m_fLevelStar1[i] = new float[6];
            m_fLevelStar2[i] = new float[6];
            m_fLevelStar3[i] = new float[6];
        }

        // Each file's position i in the LoadAll result sets its slot: i / 6 is the pack and i % 6
        // the level, so i = 13 lands in pack 2, level 1.
        for (int i = 0; i < s_packs.Length * 6; i++)
        {
            XDocument dataResource = XDocument.Parse(packResources[i].text);

            XElement rootElement = dataResource.Root;
            int currentPack = Mathf.FloorToInt(i / 6);
            int currentLevel = i % 6;

            // The name attribute is a text key, and the displayed name is resolved through
            // CTextManager.
            string levelName = CTextManager.fetch().getText(rootElement.Attribute("name").Value);
            int actionFolds = int.Parse(rootElement.Attribute("foldactions").Value);
            // GetFloat returns 0 for a missing key, so a level with no saved result starts with
            // score 0; pack 2, level 1 reads key "ScoreLevel2.1".
            float score = PlayerPrefs.GetFloat(("ScoreLevel" + currentPack) + "." + currentLevel);

            // Only the first originshape and the first targetshape element are read; ToList()[0]
            // throws if either is missing.
            List<XElement> srcPoints = dataResource.Descendants("originshape").ToList()[0].Elements("point").ToList();
            List<XElement> targetShapes = dataResource.Descendants("targetshape").ToList()[0].Elements("shape").ToList();
            Vector2[] originShape = new Vector2[srcPoints.Count];
            Vector2[][] targetShapeSet = new Vector2[targetShapes.Count][];

            for (int j = 0; j < srcPoints.Count; j++)
            {
                originShape[j] = new Vector2(float.Parse(srcPoints[j].Attribute("x").Value, CultureInfo.InvariantCulture), float.Parse(srcPoints[j].Attribute("y").Value, CultureInfo.InvariantCulture));
            }

            for (int j = 0; j < targetShapes.Count; j++)
            {
                // Elements() takes every child element whatever its name, whereas the origin shape
                // reads only "point" children.
                List<XElement> targetShapePoints = targetShapes[j].Elements().ToList();
                targetShapeSet[j] = new Vector2[targetShapePoints.Count];

                for (int k = 0; k < targetShapePoints.Count; k++)
                {
                    targetShapeSet[j][k] = new Vector2(float.Parse(targetShapePoints[k].Attribute("x").Value, CultureInfo.InvariantCulture), float.Parse(targetShapePoints[k].Attribute("y").Value, CultureInfo.InvariantCulture));
                }
            }

            levelMatrix[currentPack][currentLevel] = new CLevel(levelName, actionFolds, originShape, targetShapeSet, score);

            // Attribute returns null when the attribute is absent, which selects the default
            // threshold below.
            XAttribute star1 = rootElement.Attribute("star1");
            XAttribute star2 = rootElement.Attribute("star2");
            XAttribute star3 = rootElement.Attribute("star3");

            if (star1 == null)
            {
                m_fLevelStar1[currentPack][currentLevel] = m_gcStar1;
            }
            else
            {
                m_fLevelStar1[currentPack][currentLevel] = float.Parse(star1.Value, CultureInfo.InvariantCulture);
            }

            if (star2 == null)
            {
                m_fLevelStar2[currentPack][currentLevel] = m_gcStar2;
            }
            else
            {
                m_fLevelStar2[currentPack][currentLevel] = float.Parse(star2.Value, CultureInfo.InvariantCulture);
            }

            if (star3 == null)
            {
                m_fLevelStar3[currentPack][currentLevel] = m_gcStar3;
            }
            else
            {
                m_fLevelStar3[currentPack][currentLevel] = float.Parse(star3.Value, CultureInfo.InvariantCulture);
            }
        }

        //assign progress per pack
        for (int i = 0; i < s_packs.Length; i++)
        {
            // Progress is the mean score over the pack's levels; scores of 100, 50 and four zeros
            // give 150 / 6 = 25.
            float currentProgress = 0;
            float newProgress = 0;

            bool isUnlocked = false;

            // Only the existence of the key counts; its stored value is never read.
            if (PlayerPrefs.HasKey(("UnlockedPack" + i)))
            {
                isUnlocked = true;
            }
            else
            {
                isUnlocked = false;
            }

            for (int j = 0; j < levelMatrix[i].Length; j++)
            {
                currentProgress += levelMatrix[i][j].score;
            }

            if (currentProgress != 0)
            {
                newProgress = currentProgress / levelMatrix[i].Length;
            }

            // Every pack is created with a null picture name.
            s_packs[i] = new CPack(packNames[i], isUnlocked, newProgress, levelMatrix[i], null);
        }
    }

    public int getPackCount()
    {
        return s_packs.Length;
    }

    /// <summary>
    /// Only the upper bound is checked, so an index at or past the pack count returns an empty
    /// string.
    /// </summary>
    public string getPackName(int pack)
    {
        if (pack < s_packs.Length)
        {
            return s_packs[pack].name;
        }

        return string.Empty;
    }

    public bool getPackUnlocked(int pack)
    {
        return s_packs[pack].unlocked;
    }

    public float getPackProgress(int pack)
    {
        if (pack < s_packs.Length)
        {
            return s_packs[pack].progress;
        }

        return 0;
    }

    public int getLevelCountInPack(int pack)
    {
        return s_packs[pack].levels.Length;
    }

    public string getLevelName(int pack, int id)
    {
        return s_packs[pack].levels[id].name;
    }

    public int getLevelActions(int pack, int id)
    {
        return s_packs[pack].levels[id].actions;
    }

    public int getLevelTargetShapeCount(int pack, int id)
    {
        return s_packs[pack].levels[id].targetShape.Length;
    }

    /// <summary>
    /// The copy lets callers change the returned points without altering the stored level.
    /// </summary>
    public Vector2[] getLevelOriginShape(int pack, int id)
    {
        Vector2[] shape = new Vector2[(s_packs[pack].levels[id].originShape).Length];
        (s_packs[pack].levels[id].originShape).CopyTo(shape, 0);

        return shape;
    }

    /// <summary>
    /// Each inner array is copied separately, so neither level of the returned jagged array shares
    /// storage with the stored shape.
    /// </summary>
    public Vector2[][] getLevelTargetShape(int pack, int id)
    {
        Vector2[][] shape = new Vector2[(s_packs[pack].levels[id].targetShape).Length][];

        for (int i = 0; i < shape.Length; i++)
        {
            shape[i] = new Vector2[(s_packs[pack].levels[id].targetShape[i]).Length];
            (s_packs[pack].levels[id].targetShape[i]).CopyTo(shape[i], 0);
        }

        return shape;
    }

    /// <summary>
    /// This reads PlayerPrefs directly instead of the score cached in CLevel, so it reflects scores
    /// saved after loadLevelData ran.
    /// </summary>
    public float getLevelScore(int pack, int id)
    {
        //in procentage
        return PlayerPrefs.GetFloat("ScoreLevel" + pack + "." + id);
    }

    /// <summary>
    /// When unlock is true the rating is ignored; otherwise StarRating.none, or any rating without
    /// a case, returns an empty string.
    /// </summary>
    public string getPackIconAdress(int packID, bool unlock, StarRating rating = StarRating.none)
    {
        if (unlock)
        {
            return m_strPackIcons_unlock[packID];
        }
        else
        {
            switch (rating)
            {
                case StarRating.stars_1:
                    return m_strPackIcons_1star[packID];
                case StarRating.stars_2:
                    return m_strPackIcons_2star[packID];
                case StarRating.stars_3:
                    return m_strPackIcons_3star[packID];
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// A foreach over a Transform visits its direct children, so the recursion assigns the layer to
    /// the root and then to each descendant, depth first.
    /// </summary>
    public void recursiveLayerAssignment(Transform root, int layer)
    {
        root.gameObject.layer = layer;

        foreach (Transform obj in root)
        {
            recursiveLayerAssignment(obj, layer);
        }

        return;
    }

    /// <summary>
    /// A rating outside 0 to 3 returns null.
    /// </summary>
    public string getRatingColor(int rating)
    {
        string returnValue = null;

        switch (rating)
        {
            case 0:
                returnValue = "white";
                break;
            case 1:
                returnValue = "orange";
                break;
            case 2:
                returnValue = "yellow";
                break;
            case 3:
                returnValue = "blue";
                break;
        }

        return returnValue;
    }

    /// <summary>
    /// A pack index outside 0 to 12 returns null.
    /// </summary>
    public string getPackageAnimal(int pack)
    {
        string returnValue = null;

        switch (pack)
        {
            case 0:
                returnValue = "snail";
                break;
            case 1:
                returnValue = "butterfly";
                break;
            case 2:
                returnValue = "hummingbird";
                break;
            case 3:
                returnValue = "pigeon";
                break;
            case 4:
                returnValue = "cat";
                break;
            case 5:
                returnValue = "wolf";
                break;
            case 6:
                returnValue = "shark";
                break;
            case 7:
                returnValue = "horse";
                break;
            case 8:
                returnValue = "bear";
                break;
            case 9:
                returnValue = "kangaroo";
                break;
            case 10:
                returnValue = "lama";
                break;
            case 11:
                returnValue = "elefant";
                break;
            case 12:
                returnValue = "lion";
                break;
        }

        return returnValue;
    }

    /// <summary>
    /// Any rating other than one to three stars returns -1.
    /// </summary>
    public float getMinPercentage(StarRating star, int pack, int level)
    {
        switch(star)
        {
            case StarRating.stars_1:
                return m_fLevelStar1[pack][level];
            case StarRating.stars_2:
                return m_fLevelStar2[pack][level];
            case StarRating.stars_3:
                return m_fLevelStar3[pack][level];
            default:
                return -1;
        }
    }
}

//data classes
public class CLevel
{
    /// <summary>
    /// Plain holder for one level. The score is a snapshot taken at load time, and the constructor
    /// stores the arrays it receives without copying them.
    /// </summary>
    public string name;
    public int actions;

    public Vector2[] originShape;
    public Vector2[][] targetShape;
    public float score;

    public CLevel(string givenName, int givenActions, Vector2[] givenOriginShape, Vector2[][] givenTargetShape, float givenScore)
    {
        name = givenName;
        actions = givenActions;
        originShape = givenOriginShape;
        targetShape = givenTargetShape;
        score = givenScore;
    }
}

/// <summary>
/// Plain holder for one pack; progress is the mean level score that loadLevelData computes.
/// </summary>
public class CPack
{
    public string name;
    public bool unlocked;
    public float progress;

    public CLevel[] levels;
    public string picName;

    public CPack(string givenName, bool givenUnlocked, float givenProgress, CLevel[] givenLevels, string givenPicName)
    {
        name = givenName;
        unlocked = givenUnlocked;
        progress = givenProgress;

        levels = givenLevels;
        picName = givenPicName;
    }
}
