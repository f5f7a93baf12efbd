/*
 * Holds one queued attack: a tile point with its type, a skill index that defaults to -1, and a
 * spirits quantity.
 */
using UnityEngine;

public class AttackStack {
	public Game.TilePointAndType mPoint;
	public int mSkillIndex = -1;
	public int mSpiritsQuantitiy;
	
	public AttackStack(Game.TilePointAndType point,int index,int spiritsQuantitiy) {
		mPoint = point;
		mSkillIndex = index;
		mSpiritsQuantitiy = spiritsQuantitiy;
	}
}
