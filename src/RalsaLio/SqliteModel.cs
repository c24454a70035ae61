/*
 * An empty Model subclass; creating one registers it in Model's type map.
 */
namespace RalsaLio
{
    public class SqliteModel : Model
    {
    }
}
