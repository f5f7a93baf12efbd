/// <summary>
/// Holds one gacha result: fighter and card ids, asset file names, card name, rarity, attribute and
/// whether the card is new. The constructor copies each argument into its field, and cardId
/// defaults to 0.
/// </summary>
public class GachaGiftInfoEX {
	public long mFighterId ;
	public string mFighterFileName ;
	public string mCardFileName ;
	public string mCardName ;
	public long mCardRarelity;
	public long mCardAttribute;
	public bool mNewCard ;
	public long mCardId ;
	
	public GachaGiftInfoEX(
		long fighterId ,
		string fighterFileName ,
		string cardFileName ,
		string cardName,
		long cardRare ,
		long cardAttribute ,
		bool newCard ,
		long cardId = 0)
	{		
		mFighterId = fighterId ;
		mFighterFileName = fighterFileName ;
		mCardFileName = cardFileName ;
		mCardName = cardName ;
		mCardRarelity = cardRare ;
		mCardAttribute = cardAttribute;
		mNewCard = newCard ;	
		mCardId = cardId ;		
	}
}
