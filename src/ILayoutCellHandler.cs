// What a GUILayoutCell hands its rect to.
public interface ILayoutCellHandler
{
	void RepositionForCell(LayoutCellInfo info);
}
