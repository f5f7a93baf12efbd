/*
 * Plain holder for one news item, keeping the number, title, dayvar text and message given to its
 * constructor.
 */
using UnityEngine;
using Network;
using Tools;      
public class NewsInfo {
	public int	  mSelectNo;
	public string mTitle;
	public string mDayVar;
	public string mMessage;
	
	
	public NewsInfo(int no ,string title ,string dayvar ,string message) {
		mSelectNo = no;
		mTitle = title;
		mDayVar = dayvar;
		mMessage = message;
	}
	
}
