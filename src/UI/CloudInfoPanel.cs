/// <summary>
/// Adds nothing to UIPanel; it opens and closes by its GameObject's active state.
/// </summary>
public class CloudInfoPanel : UIPanel
{
}
