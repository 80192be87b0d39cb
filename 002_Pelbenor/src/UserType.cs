namespace Pelbenor
{
	/// <summary>
	/// User levels compared with App.UserLevel; the passwords grant 6, 12 and 13.
	/// </summary>
	public enum UserType
	{
		CommonUser = 5,
		PowerUser = 6,
		Administrator = 12
	}
}
