/*
 * Keeps the four equipped spell slots, with TID_NONE marking an empty one, and sends the whole
 * slot array to the server as the SetSpell command after a change. A locally saved flag records
 * the first time any real spell is equipped.
 */
using System.Collections.Generic;
using Warlanders.Networking;
public class SpellEquipped
{
	public const int MAX_SPELLS_EQUIPPED = 4;

	private List<TID> _spells;
	private bool _firstEquipDone;

	public SpellEquipped()
	{
		_spells = new List<TID>();
		for (int i = 0; i < MAX_SPELLS_EQUIPPED; ++i)
		{
			_spells.Add(TID.TID_NONE);
		}
		// Any non-empty saved value counts as the first equip already done.
		_firstEquipDone = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local));
	}

	public void equipSpell(TID tid, int pos, bool notifyServer = true)
	{
		// pos must be 0 to 3; the list indexer throws otherwise.
		_spells[pos] = tid;
		
		// Nothing is sent when notifyServer is false or while a scene is loading; swapSpellPos and
		// unEquipSpell always send.
		if(notifyServer && !SingletonMono<SceneManager>.Instance.isLoadingScene())
		{
			string[] spells_strs = new string[MAX_SPELLS_EQUIPPED];
			for(int i = 0; i < MAX_SPELLS_EQUIPPED; ++i)
			{
				// Each slot is sent in slot order as its enum's integer value in decimal.
				spells_strs[i] = ((int)_spells[i]).ToString();
			}
            Client.sendCmd(CMD.SetSpell, this, spells_strs);
		}

		if(!_firstEquipDone)
		{
			if(tid != TID.TID_NONE)
			{
				_firstEquipDone = true;
				Singleton<SaveSys>.Instance.setString("EQUIP_SPELL_FIRST_TIME", "1", SaveSys.Mode.LocalAndServer);
			}
		}
	}

	public void swapSpellPos(int pos1, int pos2)
	{
		TID aux = _spells[pos1];
		_spells[pos1] = _spells[pos2];
		_spells[pos2] = aux;
		
		string[] spells_strs = new string[MAX_SPELLS_EQUIPPED];
		for(int i = 0; i < MAX_SPELLS_EQUIPPED; ++i)
		{
			spells_strs[i] = ((int)_spells[i]).ToString();
		}
        Client.sendCmd(CMD.SetSpell, this, spells_strs);
	}

	public void unEquipSpell(int pos)
	{
		_spells[pos] = TID.TID_NONE;
		string[] spells_strs = new string[MAX_SPELLS_EQUIPPED];
		for(int i = 0; i < MAX_SPELLS_EQUIPPED; ++i)
		{
			spells_strs[i] = ((int)_spells[i]).ToString();
		}
        Client.sendCmd(CMD.SetSpell, this, spells_strs);
	}
	
	public TID getSpellByPos(int pos)
	{
		return _spells[pos];
	}

	public List<TID> getSpells()
	{
		return _spells;
	}
	
	public bool haveSpellsEquipped()
	{
		for(int a_spell_iterator = 0; a_spell_iterator < _spells.Count; ++a_spell_iterator)
		{
			if(_spells[a_spell_iterator] != TID.TID_NONE)
			{
				return true;
			}
		}
		return false;
	} 
	
	public bool isEquipped(TID tid)
	{
		for(int a_spell_iterator = 0; a_spell_iterator < _spells.Count; ++a_spell_iterator)
		{
			if(_spells[a_spell_iterator] == tid)
			{
				return true;
			}
		}
		return false;
	}
}
