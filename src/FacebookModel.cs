/*
 * Static fields hold a picture texture, email, user name and business token shared program-wide;
 * the strings start empty and the texture null.
 */
using UnityEngine;

public class FacebookModel
{
	public static Texture UserTexture;
	public static string email = string.Empty;
	public static string Username = string.Empty;
	public static string token_for_business = string.Empty;
}
