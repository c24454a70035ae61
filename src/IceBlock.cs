/*
 * Places one ice-block image over a board cell and removes it again. Destroy also clears the
 * block's slot in the view's iceBlockArr.
 */
using UnityEngine;

public class IceBlock
{
    QipanView view;

    int Row;
    int Column;
    public GameObject UI;

    public IceBlock(QipanView qipanView, int row, int column)
    {
        this.view = qipanView;
        this.Row = row;
        this.Column = column;

        GameObject iceblockPrefab = ResMgr.Load<GameObject>("Prefabs/Layout/Image iceblock");

        UI = GameObject.Instantiate(iceblockPrefab);
        UI.transform.SetParent(qipanView.mRootGO.transform.Find("GameObject iceblock"), false);
        // Cells are 120 units apart from the view's X and Y, and rows go downward, so row 0 sits
        // 732 above Y.
        UI.transform.localPosition = new Vector3(qipanView.X + 120 * column, qipanView.Y + 732 - 120 * row, 0);
    }

    public void Destroy()
    {
        GameObject.Destroy(UI);
        view.iceBlockArr[this.Row][this.Column] = null;
    }
}
