namespace Zenmetra.Controls
{
    /// <summary>
    /// 被选中项发生变化委托
    /// </summary>
    public delegate void SelectedChangedHandler(SelectedChangedEventArgs e);

}
