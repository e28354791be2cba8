/*
 * Provides a lazily created singleton with access to the character, level and skill CSV tables
 * loaded from asset bundles. It also gives access to a sorted map of server-supplied character
 * metadata and to the player's owned characters held by Player.instance. Every read of instance
 * calls _load, which loads each table at most once and retries only tables still missing.
 * findCharacter builds MCharacter models from the character table and caches them. Skill lookups
 * combine the metadata's first skill entry with the skill table. saveAll posts the chosen
 * characters to character/change in two chained requests and ends with the onClickSaveExit
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Evrera;
using Evrera.Net;
using Api;
using Spine.Unity;

namespace Game
{
    public class CharacterInspector
    {
        static CharacterInspector _instance;
        /// <summary>
        /// Keyed by character code; reset destroys every cached model and empties it.
        /// </summary>
        private Dictionary<string, MCharacter> _cache = new Dictionary<string, MCharacter>();
        private CSVParser _csvCharacter;
        private CSVParser _csvLevel;
        private CSVParser _csvSkill;
        private string _saveAllCharPost;
        /// <summary>
        /// Set by saveAll and read by _saveSingle and _saveBattle, which index slots 0 and 1.
        /// </summary>
        private MCharacter[] _storageStageMchar;
        private EnumCharacter[] _allCharacters;
        /// <summary>
        /// A sorted map, so _allCharacters is rebuilt in ascending enum order.
        /// </summary>
        private SortedDictionary<EnumCharacter, STCharacterMeta> _characterMetaList = new SortedDictionary<EnumCharacter, STCharacterMeta>();
        public __OnClickSave onClickSaveCharacter;
        /// <summary>
        /// Run at the end of the save chain. It is cleared only on the path where no second request
        /// was needed.
        /// </summary>
        public __OnClickSave onClickSaveExit;
        /// <summary>
        /// Set to true on every setCharacterMetas call and not reset anywhere here.
        /// </summary>
        public bool skillMetaEnable;
        public delegate void __OnClickSave();

        public static CharacterInspector instance
        {
            get
            {
                // _load runs on every access, but each loader returns early once its parser
                // exists, so only tables that failed earlier are retried.
                if (_instance == null)
                {
                    _instance = new CharacterInspector();
                }
                _instance._load();
                return _instance;
            }
        }

        public EnumCharacter convertToEnum(string strCharacterCode)
        {
            // Enum.Parse accepts a member name or a numeric string, and throws on anything else.
            EnumCharacter e = (EnumCharacter)System.Enum.Parse(typeof(EnumCharacter), strCharacterCode);
            return e;
        }

        public EnumCharacter convertToEnum(int nCharacterCode)
        {
            // The integer goes through its decimal string so it takes the same Parse path.
            return convertToEnum(nCharacterCode.ToString());
        }

        public EnumCharacter converStringToEnum(string strCharacter)
        {
            int nNumber;
            // Inverse of GetCharCode: "CHARACTER_15" gives 15. If the rest is not a number,
            // TryParse leaves 0 and enum value 0 is returned.
            string str = strCharacter.Replace("CHARACTER_", string.Empty);
            int.TryParse(str, out nNumber);

            EnumCharacter eChar = (EnumCharacter)nNumber;
            return eChar;
        }


        public void reset()
        {
            if (_cache == null) return;
            foreach (var item in _cache)
            {
                if (item.Value == null) continue;
                item.Value.destroy();
            }

            _cache.Clear();
        }

        public EnumCharacter[] allCharacters
        {
            get
            {
                return _allCharacters;
            }
        }

        public bool hasSkillMetas()
        {
            bool bEnalbe = false;
            if (0 < _characterMetaList.Count) bEnalbe = true;

            return bEnalbe;
        }

        public void setCharacterMetas(Dictionary<string, STCharacterMeta> _characterMetas)
        {
            skillMetaEnable = true;
            foreach (KeyValuePair<string, STCharacterMeta> item in _characterMetas)
            {
                EnumCharacter eChar = EnumCharacter.NONE;
               
                // Keys must be numeric strings, or Convert.ToInt32 throws. NONE and END are
                // skipped.
                int nChar = Convert.ToInt32(item.Key);
                eChar = (EnumCharacter)System.Enum.Parse(typeof(EnumCharacter), nChar.ToString());
                if (eChar.Equals(EnumCharacter.NONE) || eChar.Equals(EnumCharacter.END)) continue;

                // Later calls overwrite or add entries but never remove ones absent from the new
                // map.
                if (!_characterMetaList.ContainsKey(eChar))
                {
                    _characterMetaList.Add(eChar, item.Value);
                }
                else
                {
                    _characterMetaList[eChar] = item.Value;
                }
            }

            // Rebuilt from the whole map. nCount starts at -1 so the pre-increment writes index 0
            // first.
            _allCharacters = new EnumCharacter[_characterMetaList.Count];
            int nCount = -1;
            foreach (KeyValuePair<EnumCharacter, STCharacterMeta> item in _characterMetaList)
            {
                _allCharacters[++nCount] = item.Key;
            }
        }

        private void _load()
        {
            _loadLevelTable();
            _loadCharacterTable();
            _loadSkillTable();
        }

        public int characterCountMax()
        {
            return _csvCharacter.length;
        }

        private void _loadCharacterTable()
        {
            if (_csvCharacter != null) return;
            // A missing asset leaves the parser null, so the next _load tries again.
            TextAsset txt = AssetBundleManager.instance.loadFromFile<TextAsset>("table/character");

            if (null != txt)
            {
                _csvCharacter = new CSVParser().parse(txt.text);
            }
            else
            {
                _csvCharacter = null;
            }
        }

        private void _loadLevelTable()
        {
            if (_csvLevel != null) return;
            TextAsset txt = AssetBundleManager.instance.loadFromFile<TextAsset>("table/characterLevel");

            if (null != txt)
            {
                _csvLevel = new CSVParser().parse(txt.text);
            }
            else
            {
                _csvLevel = null;
            }
        }

        private void _loadSkillTable()
        {
            if (_csvSkill != null) return;
            TextAsset txt = AssetBundleManager.instance.loadFromFile<TextAsset>("table/skill");

            if (null != txt)
            {
                _csvSkill = new CSVParser().parse(txt.text);
            }
            else
            {
                _csvSkill = null;
            }
        }

        public Api.STSkillInfo findSkillInfo(string strCharacterCode)
        {
            return findSkillInfo((Api.EnumCharacter)System.Enum.Parse(typeof(Api.EnumCharacter), strCharacterCode));
        }
        public Api.STSkillInfo findSkillInfo(Api.EnumCharacter eCharacter)
        {
            // The dictionary indexer throws KeyNotFoundException when the character has no
            // metadata.
            return _characterMetaList[eCharacter].skills[0];
        }
        public MSkill findSkill(string strCharacterCode)
        {
            EnumCharacter eChar = EnumCharacter.NONE;
            eChar = (EnumCharacter)System.Enum.Parse(typeof(EnumCharacter), strCharacterCode.ToString());

            // Returns null without metadata. The base factor is passed as MSkill's grade value and
            // the level factor as its level value; both go through strings that the constructor
            // parses back to floats.
            if (_characterMetaList.ContainsKey(eChar))
            {
                STSkillInfo st = _characterMetaList[eChar].skills[0];               
                return new MSkill(st.skill, findSkillType(st.skill), st.baseFactor.ToString(), st.levelFactor.ToString());
            }
            else
            {
                return null;
            }
        }

        public bool hasCharacter(string strCharacterCode)
        {
            // Compares case-insensitively, unlike findOwnCharacter(string), which needs an exact
            // match.
            if (Player.instance.ownCharacters == null || Player.instance.ownCharacters.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < Player.instance.ownCharacters.Length; i++)
            {
                if(strCharacterCode.ToLower() == Player.instance.ownCharacters[i].character.ToString().ToLower())
                {
                    return true;
                }
            }

            return false;
        }

        public void updateOwnCharacter(STUserCharacter st)
        {
            // Replaces every owned entry with the same character and does nothing when there is no
            // match; ownCharacters must be non-null.
            for (int i = 0; i < Player.instance.ownCharacters.Length; i++)
            {
                if (st.character.ToString() == Player.instance.ownCharacters[i].character.ToString())
                {
                    Player.instance.ownCharacters[i] = st;
                }
            }
        }
        

        public bool isMaxLevelCharacter(int nCharacter)
		{
			// A character is at max level when the next-level requirement comes back as -1.
			return Player.instance.GetCharNextLevelRequires(nCharacter.ToString()) == -1;
		}
        
		public STUserCharacter findOwnCharacter(string strCharacterCode)
		{
			if (Player.instance.ownCharacters == null || Player.instance.ownCharacters.Length == 0)
			{
				return null;
			}

			for (int i = 0; i < Player.instance.ownCharacters.Length; i++)
			{
				if (strCharacterCode == Player.instance.ownCharacters[i].character.ToString())
				{
					return Player.instance.ownCharacters[i];
				}
			}

			return null;

            
        }

		public STUserCharacter findOwnCharacter(int nCharacter)
		{
			if (Player.instance.ownCharacters == null || Player.instance.ownCharacters.Length == 0)
			{
				return null;
			}

			for (int i = 0; i < Player.instance.ownCharacters.Length; i++)
			{
				// Compares numeric enum values instead of names.
				if (nCharacter == (int)Player.instance.ownCharacters[i].character)
				{
					return Player.instance.ownCharacters[i];
				}
			}

			return null;
		}
        public STCharacterMeta findCharacterMeta(string strCharacterCode)
        {
            // convertToEnum throws on an unparseable code; a parsed code without metadata returns
            // null.
            EnumCharacter eChar = convertToEnum(strCharacterCode);
            if (_characterMetaList.ContainsKey(eChar))
            {
                return _characterMetaList[eChar];
            }

            return null;
        }
        public STCharacterMeta findCharacterMeta(int nCharacterCode)
        {
            return findCharacterMeta(nCharacterCode.ToString());
        }

        public MCharacter findCharacter(EnumCharacter character)
        {
            return findCharacter(character.ToString());
        }

        public MCharacter findCharacter(int nCharacter)
        {
            // The path runs int, then enum, then enum name, so the character table must be keyed
            // by EnumCharacter member names.
            EnumCharacter eChar = (EnumCharacter)System.Enum.Parse(typeof(EnumCharacter), nCharacter.ToString());

            return findCharacter(eChar);
        }

        public string GetCharCode(int nCharacter)
        {
            // e.g. 7 gives "CHARACTER_7".
            string strCode = "CHARACTER_" + nCharacter.ToString();
            return strCode;
        }

        public MCharacter findCharacter(string strCharacterCode)
        {
			if (_csvCharacter == null)
			{
				return null;
			}
			
			// The cache is checked with the requested code but filled below under row.code, so the
			// two must agree for later calls to hit the cache.
			if (_cache.ContainsKey(strCharacterCode))
			{
				return _cache[strCharacterCode];
			}

            STCsvCharacter row = _csvCharacter.find<STCsvCharacter>(strCharacterCode);
            if (row == null)
            {
                return null;
			}

            MCharacter m = new MCharacter();
            m.code = row.code;
            m.name = Languages.instance.findCharacterName(m.code);

            // row.type is matched against eCHARTYPE names. An unmatched type leaves m.type at its
            // default, NONE.
            if (MCharacter.eCHARTYPE.RED.ToString() == row.type)
            {
                m.type = MCharacter.eCHARTYPE.RED;

            }
            else if (MCharacter.eCHARTYPE.YELLOW.ToString() == row.type)
            {
                m.type = MCharacter.eCHARTYPE.YELLOW;
            }
            else if (MCharacter.eCHARTYPE.PINK.ToString() == row.type)
            {
                m.type = MCharacter.eCHARTYPE.PINK;
            }
            else if (MCharacter.eCHARTYPE.BROWN.ToString() == row.type)
            {
                m.type = MCharacter.eCHARTYPE.BROWN;
            }
            else if (MCharacter.eCHARTYPE.BLACK.ToString() == row.type)
            {
                m.type = MCharacter.eCHARTYPE.BLACK;
            }
            else if (MCharacter.eCHARTYPE.VIOLET.ToString() == row.type)
            {
                m.type = MCharacter.eCHARTYPE.VIOLET;
            }
            else if (MCharacter.eCHARTYPE.RAINBOW.ToString() == row.type)
            {
                m.type = MCharacter.eCHARTYPE.RAINBOW;
            }
            else if (MCharacter.eCHARTYPE.IVORY.ToString() == row.type)
            {
                m.type = MCharacter.eCHARTYPE.IVORY;
            }

            _cache.Add(m.code, m);

			return m;
        }
		
        public float getSkillLevelFactor(EnumCharacter eCharacter)
        {
            // There is no null check here, so the character must have metadata.
            STCharacterMeta charMeta = findCharacterMeta(eCharacter.ToString());
			return charMeta.skills[0].levelFactor;
        }

		public float getSkillLevelFactor(string strCharacterCode)
		{
			EnumCharacter eCharacter = (EnumCharacter)System.Enum.Parse(typeof(EnumCharacter), strCharacterCode);
			return getSkillLevelFactor(eCharacter);
		}
        public float getSkillBaseFactor(EnumCharacter eCharacter)
        {
            STCharacterMeta charMeta = findCharacterMeta(eCharacter.ToString());
            return charMeta.skills[0].baseFactor;
        }

        public float getSkillBaseFactor(string strCharacterCode)
        {
            EnumCharacter eCharacter = (EnumCharacter)System.Enum.Parse(typeof(EnumCharacter), strCharacterCode);
            return getSkillBaseFactor(eCharacter);
        }

        public STSkillData findSkillData(EnumCharacter eCharacter)
        {
            // Returns null when the skill table has not loaded. Otherwise the skill code comes
            // from the metadata's first skill via findSkill, which must find metadata.
            if (_csvSkill == null) return null;

            MSkill skill = findSkill(eCharacter.ToString());

            STSkillData skillInfo = findSkillData(skill.code);

            STCharacterMeta st = findCharacterMeta(eCharacter.ToString());

            return _csvSkill.find<STSkillData>(skill.code);
        }

        public STSkillData findSkillData(string strSkillCode)
        {
            STSkillData row = null;
            // Returns null when the skill table has not loaded.
            if (_csvSkill != null)
            {
                row = _csvSkill.find<STSkillData>(strSkillCode);
            }

            return row;
        }

        public string FindSkillItemCode(string strSkillCode)
        {
            if(_csvSkill != null)
            {
                STSkillData skillData = _csvSkill.find<STSkillData>(strSkillCode);

                // Only the three PRODUCE_ keys map to an item code. Every other key, and a missing
                // table, gives string.Empty.
                switch (skillData.key)
                {
                    case "PRODUCE_COIN":
                        return "IT9002";
                    case "PRODUCE_HEART":
                        return "IT9001";
                    case "PRODUCE_DIAMOND":
                        return "IT9003";
                    case "HINT":
                    case "HAMMER":
                    case "BOMB":
                    case "COMBO_FREEZE":
                    case "SCORE":
                    case "PVP_SCORE":
                    case "COIN":
                    default:
                        break;
                }
            }
            return string.Empty;
        }
        public EnumCharacterSkillType findSkillType(string _sSkillCode)
        {
            EnumCharacterSkillType eSkillType = EnumCharacterSkillType.NONE;
            // Maps the skill row's category string to the enum; any other string leaves NONE.
            switch (findSkillData(_sSkillCode).catecode)
            {
                case "world":
                    eSkillType = EnumCharacterSkillType.world;
                    break;
                case "normal":
                    eSkillType = EnumCharacterSkillType.normal;
                    break;

                case "common":
                    eSkillType = EnumCharacterSkillType.common;
                    break;
                case "battle":
                    eSkillType = EnumCharacterSkillType.battle;
                    break;
            }

            return eSkillType;
        }


        
        public STSkillData findSkillDataFontColorWhite(string _sSkillCode, string _colorCode)
        {
            STSkillData  row = null;
            if (_csvSkill != null)
            {                
                row = _csvSkill.find<STSkillData>(_sSkillCode);
                string str = Languages.instance.findSkillDesc(_sSkillCode);
                // Wraps the description in the given NGUI colour code and the "[-]" closing tag on
                // the row returned by the table lookup.
                row.desc = string.Format("{0}{1}{2}", _colorCode, row.desc, "[-]");
            }

            return row;
        }

        public string[] findSkillStrings(STUserCharacter character)
        {
            // Only index 0 is filled; the other three entries stay null.
            string[] arrString = new string[4];
            STSkillData row = findSkillData(character.character);

            row.desc = Languages.instance.findSkillDesc(row.code);

            // The localised description is used as a format string with the level factor as {0},
            // e.g. "Gain {0}%" with factor 5 gives "Gain 5%".
            string convert = string.Format( row.desc, getSkillLevelFactor(character.character));

            arrString[0] = convert;
            
            return arrString;
        }

	public string findGradeBG(int nGrade)
	{
		// Grades 1 to 4 pick distinct background sprites; any other grade falls back to grade 1's.
		switch (nGrade)
		{
			case 1:
				return "box_charactershop";
			case 2:
				return "box_charactershop_sliver";
			case 3:
				return "box_charactershop_gold";
			case 4:
				return "box_charactershop_purple";
			default :
				return "box_charactershop";
		}
	}

    /// <summary>
    /// Sums the level cells of the grade row from nLevel up to but not including column number
    /// Length(), skipping empty cells. It returns -1 when the starting cell is null or empty.
    /// Example: Length 4, cells "1"=10, "2"=20, "3" empty, nLevel 1 gives 30.
    /// </summary>
    public int getRequiredAllAmountMaxCount(int nGrade, int nLevel)
    {
        if(_csvLevel[nGrade.ToString()][nLevel.ToString()] == null || string.Empty == _csvLevel[nGrade.ToString()][nLevel.ToString()])
        {
            return -1;
        }

        int nAmount = 0;
        int asd = _csvLevel.length;
        CSVRow gradeRow = _csvLevel[nGrade.ToString()];
        if(gradeRow == null)
        {
            return -1;
        }

        int itemToAmount = 0;
        int nMaxLv = gradeRow.Length();
        for (int i = nLevel; i < nMaxLv; i++)
        {
			if (string.Empty == gradeRow[i.ToString()])
			{
				continue;
			}
            itemToAmount = 0;
			itemToAmount = System.Convert.ToInt32(gradeRow[i.ToString()]);
			nAmount += itemToAmount;
        }

        return nAmount;
    }

	/// <summary>
	/// Reads one cell at grade row and level column, and returns -1 when that cell is null or
	/// empty.
	/// </summary>
	public int getRequiredAmountForLevelUp(int nGrade, int nLevel)
	{
		if(_csvLevel[nGrade.ToString()][nLevel.ToString()] == null || string.Empty == _csvLevel[nGrade.ToString()][nLevel.ToString()])
		{
			return -1;
		}

		return System.Convert.ToInt32(_csvLevel[nGrade.ToString()][nLevel.ToString()]);
	}

    public Texture2D getTexture(int nCharacter)
    {
        MCharacter charObj = findCharacter(nCharacter);
        if (charObj == null)
        {
            return null;
        }

        // The asset path is "character/" followed by the table code, not by the argument, and the
        // same path is used by the other overloads and getSpine.
        return AssetBundleManager.instance.loadFromFile<Texture2D>("character/" + charObj.code);
    }

    public Texture2D getTexture(EnumCharacter character)
    {
        MCharacter charObj = findCharacter(character);
        if (charObj == null)
        {
            return null;
        }

        return AssetBundleManager.instance.loadFromFile<Texture2D>("character/" + charObj.code);
    }

    public Texture2D getTexture(string sCharacterCode)
    {
        MCharacter charObj = findCharacter(sCharacterCode);
        if (charObj == null)
        {
            return null;
        }

        return AssetBundleManager.instance.loadFromFile<Texture2D>("character/" + charObj.code);
    }

	public SkeletonAnimation getSpine(string sCharacterCode)
	{
		MCharacter charObj = findCharacter(sCharacterCode);
		if (charObj == null)
		{
			return null;
		}

		return AssetBundleManager.instance.loadFromFile<SkeletonAnimation>("character/" + charObj.code);
	}

    /// <summary>
    /// Only the stage array is kept; the save chain reads its first two entries.
    /// </summary>
    public void saveAll(MCharacter[] storageStageMchar, MCharacter[] storageBattleMchar)
    {
        _storageStageMchar = storageStageMchar;
        _saveSingle();
    }

    /// <summary>
    /// A request is sent unless both slots equal the active character. e.g. active 3 with slots 3
    /// and 5 sends "3,5". The reply goes to _saveAllBattle, which continues the chain whatever the
    /// result.
    /// </summary>
    private void _saveSingle()
    {
        bool bSave = false;
        EnumCharacter saveChar = CharacterDataUtil.adapterSTCharacter(_storageStageMchar[0]).character;

        EnumCharacter saveChar2 = CharacterDataUtil.adapterSTCharacter(_storageStageMchar[1]).character;
        if (Player.instance.m.activeCharacter != saveChar)
        {
            bSave = true;
        }
        if (Player.instance.m.activeCharacter != saveChar2)
        {
            bSave = true;
        }

        if (bSave)
        {

            int intIndex = (int)saveChar;
            int intIndex2 = (int)saveChar2;
            _saveAllCharPost = string.Format("{0},{1}", intIndex, intIndex2);
            Debug.Log(" svae post : "+_saveAllCharPost);
            Http http = new Http();
            http.addParam(new STCharacterChange() { characters = _saveAllCharPost ,match = false});
            http.send("character/change", "get", _saveAllBattle);
        }
        else
        {
            _saveBattle();
        }
    }

    /// <summary>
    /// Checks slot 0 only and sends it with match true. If nothing changed, it runs the exit
    /// callback once and clears it.
    /// </summary>
    private void _saveBattle()
    {
        bool bSave = false;
        EnumCharacter saveChar = CharacterDataUtil.adapterSTCharacter(_storageStageMchar[0]).character;
        if (Player.instance.m.activeCharacter != saveChar)
        {
            bSave = true;
        }
        if (bSave)
        {
            int intIndex = (int)saveChar;
            _saveAllCharPost = string.Format("{0}", intIndex);

            Http http = new Http();
            http.addParam(new STCharacterChange() { characters = _saveAllCharPost, match = true });
            http.send("character/change", "get", _saveAllEnd);
        }
		else if (onClickSaveExit != null)
		{
			onClickSaveExit();
            onClickSaveExit = null;
		}
    }

    private void _saveAllBattle(Response res)
    {
        _saveBattle();
    }

    /// <summary>
    /// The exit callback runs only on 200 with SUCCESS and is not cleared here. A non-200 reply
    /// shows SAVE_CHAR_FAIL, and 200 with any other msg does nothing.
    /// </summary>
    private void _saveAllEnd(Response res)
    {
        if (res.code == 200)
        {
            if (res.msg == "SUCCESS")
            {
                if (onClickSaveExit != null) onClickSaveExit();
            }
        }
        else
        {
            WindowParam param = new WindowParam();
            param["msg"] = Languages.instance.find("SAVE_CHAR_FAIL");
            param.aniType = WindowAniType.THREAD_DROP;
            WindowsManager.instance.ShowMsgDialog(param);
        }
    }
}
}
