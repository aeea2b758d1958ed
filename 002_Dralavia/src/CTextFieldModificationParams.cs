/// <summary> Container to serve as a data structure to define a text field without editing any setting. </summary> 
public class CTextFieldModificationParams
{
	public string 	text = "";
	public bool 	autocorrection = true;
	public bool 	multiline = false;
	public bool 	secure = false;
	public string 	textPlaceholder = "";
	public bool		alert = false;
}
