/*
 * One row of the name tables: ID, name and rarity, base and level-based stat values in int and
 * double form, and two pairs of skill ID and level.
 */
using UnityEngine;

public class OpNameData
{
	public int	ID;
	public string	Name;
	public int Rarity;
	public int	BaseDirectHP;
	public int	BaseDirectAtk;
	public int	BaseDirectGrd;
	public int	BaseDirectSpd;
	public int	BaseDirectCri;
	public double	BaseHP;
	public double	BaseAtk;
	public double	BaseGrd;
	public double	BaseSpd;
	public double	BaseCri;
	public int	LvDirectHP;
	public int	LvDirectAtk;
	public int	LvDirectGrd;
	public int	LvDirectSpd;
	public int	LvDirectCri;
	public int	LvDist;
	public int	LvRnd;
	public int	AdvSkillID;
	public int AdvSkillLV;
	public int	BtlSkillID;
	public int BtlSkillLV;
}
