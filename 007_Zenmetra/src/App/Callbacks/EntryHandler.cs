/*
 * Delegate type for handlers that take one ShopLoginEventArgs and return nothing.
 */
using ShopSessions;

namespace App.Callbacks
{
    internal delegate void EntryHandler(ShopLoginEventArgs e);
}
