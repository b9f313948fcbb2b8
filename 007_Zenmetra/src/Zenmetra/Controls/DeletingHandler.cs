/*
 * Delegate type whose handlers take a single DeletingEventArgs and return nothing.
 */
namespace Zenmetra.Controls
{
    public delegate void DeletingHandler(DeletingEventArgs e);

    
}
