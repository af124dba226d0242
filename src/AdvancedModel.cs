/*
 * Response holding a guest user record and its linked account, plus a not-open flag and a result
 * string. GuestUser and Account are plain field holders and lack the Serializable attribute that
 * AdvancedModel carries.
 */
using System;

[Serializable]
public class AdvancedModel : BaseModel<AdvancedModel>
{
    public GuestUser guestUser;
    public Account account;
    public bool isNotOpen;
    public string result;
}

public class GuestUser
{
    public int id;
    public int guestId;
    public string guestToken;
    public int userId;
    public int userType;
    public string createdAt;
    public string updatedAt;
}

public class Account
{
    public int id;
    public string email;
    public string password;
    public int userId;
    public int guestId;
    public string createdAt;
    public int secretQuestionType;
    public string secretQuestionAnswer;
    public string userName;
}
