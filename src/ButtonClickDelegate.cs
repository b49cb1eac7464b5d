// ボタン押下時に呼ばれる処理
public delegate void ButtonClickDelegate();
