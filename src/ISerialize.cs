// Objects that save and restore themselves as a string (BaseScript, SerializeScript).
public interface ISerialize
{
	string Serialize();
	void Deserialize(string s);
}
