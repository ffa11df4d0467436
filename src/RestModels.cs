/// <summary>
/// Plain data records for accounts; PlayerAccount also carries the save as a JSON string.
/// </summary>
public class PlayerAccountInfo
{
    public int id;

    public string firstName;
    
    public string lastName;
    
    public string identifier;
}

public class PlayerAccount
{
    public int id;

    public string firstName;
    
    public string lastName;
    
    public string identifier;

    public string save;
}
