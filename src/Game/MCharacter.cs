/*
 * Holds plain data models for characters and skills. MSkill keeps a skill code, its category and
 * two factors parsed from strings, and CharacterInspector.findSkill builds it from metadata.
 * MCharacter is the model cached by findCharacter. MCharacter2 adds a player flag and a scene
 * object, and CharacetStauts pairs a code with an ownership flag.
 */
using System;
using Api;
using Evrera.Net;
using UnityEngine;

namespace Game
{
public class MSkill
{
    public string code;
    public EnumCharacterSkillType catecode;
    public float valueByLevel;
   
	public float valueByGrade;
    public MSkill(string str, EnumCharacterSkillType category,
                            string sValueByGrade, string sValueByLevel)  
    {
        // A null code leaves every field at its default.
        if (str == null)
        {
            return;
        }

        code = str;
        catecode = category;
		// Convert.ToSingle parses with the current culture and throws on non-numeric text.
		valueByGrade = Convert.ToSingle(sValueByGrade);
		valueByLevel = Convert.ToSingle(sValueByLevel);
	}
}

public class MCharacter : BaseModel {

    public string code;
	public string name;   
	/// <summary>
	/// Left at NONE when the table row's type matches no other member.
	/// </summary>
	public eCHARTYPE type;
    public string silhouetteName;
	
	public int addamount;

	public int level;                   /// 레벨
    public  bool existence;             /// 보유여부
    public  bool active = true;         /// 활성여부
    public  bool isSelect;              /// 선택
    public int grade;                   /// 등급
    private MSkill _skill;              /// 기술

    public enum eCHARTYPE
    {
        NONE,
        RED,
        YELLOW,
        PINK,
        BROWN,
        BLACK, 
        VIOLET,
        RAINBOW,
        IVORY,
        MAX
    }

    public MCharacter()
    {

    }

    public override void destroy()
    {
        base.destroy();
    }

    public MSkill skill { get { return _skill; } }
}

	public class MCharacter2 : MCharacter
    {
	    public bool player;

		public GameObject actorObj;

		public MCharacter2()
		{
			
		}
	}

public class CharacetStauts
{
    public bool owner;
    public string code;

    public CharacetStauts()
    {
    }
}
}
