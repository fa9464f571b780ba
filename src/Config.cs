/*
 * Holds global settings read through static fields: the target store, game and build identifiers,
 * the server base address, a relative endpoint path for each server request, PlayerPrefs key names
 * and the store review link. Every field is a mutable static, so any code can reassign it at
 * runtime. Nothing in this class joins a path to BASE_URL.
 */
using UnityEngine;


public class Config : MonoBehaviour {
	public enum Store {
		google,
		oneStore,
		App,
		None
	};
	
	/// <summary>
	/// Never assigned here, so it starts as google, the enum's first member, until other code sets
	/// it.
	/// </summary>
	public static Store store;
	
	public static string CURRENT_GAME_VERSION = "1.0.3";
	
	public static string CURRENT_BUILD_ID = "build_id";
	
	public static string BASE_URL = "";

	//	service url
	public static string URL_VERSION_CHECK = "/static/versions";
	public static string URL_ENTITY = "/entity";
	public static string URL_USER_REGISTER = "/user/register";
	public static string URL_USER_LOGIN = "/user/login";
	public static string URL_USER_UPDATE = "/user/update";
	public static string URL_USER_RANKING = "/user/ranking";
	public static string URL_USER_PROFILE = "/user/profile";
	
	public static string URL_FRIEND_SOCIAL = "/friend/social";
	public static string URL_FRIEND_SUGGEST = "/friend/suggest";
	public static string URL_FRIEND_FIND = "/friend/find";
	public static string URL_FRIEND_ADD = "/friend/add";
	public static string URL_FRIEND_REQUEST = "/friend/request";
	public static string URL_FRIEND_ACCEPT = "/friend/accept";
	public static string URL_FRIEND_DELETE = "/friend/delete";
	
	public static string URL_STAGE_START = "/stage/start";
	public static string URL_STAGE_END = "/stage/end";
	public static string URL_STAGE_REDRAW = "/stage/redraw";
	
	public static string URL_STAGE_RANKING = "/stage/ranking";
	
	public static string URL_AD_REWARD = "/ad/reward";
	
	/// <summary>
	/// Some constants differ from their paths, such as this one on /user/slot and the invite
	/// constant under /message, so search for a path by its string rather than by the constant's
	/// name.
	/// </summary>
	public static string URL_SLOT_CHANGE = "/user/slot";
	
	public static string URL_USER_TEAM = "/user/team";
	
	public static string URL_UNIT_REINFORCE = "/unit/reinforce";
	public static string URL_UNIT_COMBINE = "/unit/combine";
	public static string URL_UNIT_DRAW = "/unit/draw";
	public static string URL_UNIT_REVOLUTION = "/unit/revolution";
	
	public static string URL_TACTIC_UP = "/user/tacticUp";
	public static string URL_TACTIC_RESET = "/user/tacticsReset";
	public static string URL_USER_LOGOUT = "/user/logout";
	
	public static string URL_PRODUCT_BUY = "/product/buy";
	public static string URL_PRODUCT_COUPON = "/product/coupon";
	
	public static string URL_UNIT_SELL = "/unit/sell";
	
	public static string URL_MESSAGE_ACCEPT = "/message/accept";
	public static string URL_MESSAGE_ACCEPT_ALL = "/message/acceptAll";
	public static string URL_MESSAGE_FRIEND = "/message/friend";
	
	public static string URL_ACHIEVEMENT_ACCEPT = "/user/achievement";
	public static string URL_MISSION_ACCEPT = "/user/mission";
	
	public static string URL_USER_COLLECT = "/user/collect";
	
	public static string URL_USER_INVITE = "/message/invite";
	
	public static string URL_USER_SETUP = "/user/setup";
	
	public static string URL_EFC_START = "/efc/start";
	public static string URL_EFC_END = "/efc/end";
	public static string URL_EFC_RESET = "/efc/reset";
	
	public static string URL_USER_RESET = "/user/reset";
	
	public static string URL_LOG = "/log";
	
	// PlayerPrefs Key
	public static string KEY_SNS_EVENT = "KEY_SNS_EVENT";
	
	public static string KEY_GOOGLE_CONNECT = "KEY_GOOGLE_CONNECT";
	public static string SAVE_PUZZLE_TIME = "SAVE_PUZZLE_TIME";

	/// <summary>
	/// Returns a market: scheme link, which Android opens in the installed store app.
	/// </summary>
	public static string Review_URL {
		get {
			return "market://details?id=com.garrotec.lorneren.earthkeeper";
		}
	}
}
