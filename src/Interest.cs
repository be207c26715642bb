/// <summary>
/// Something in the level an agent is interested in (agent.interests, agent.interest). Objects
/// that set noInterest never get one; an object's RemoveAgentInterests drops the entries that
/// point at it.
/// </summary>
[System.Serializable]
public class Interest
{
	public ObjectReal playfieldObject;
}
