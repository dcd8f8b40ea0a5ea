/*
 * Subclass of Zapisy with no members of its own, mapped separately.
 */
namespace Common.Sage.DB.Model;

public class ZapisSave : Zapisy
{
    public ZapisSave()
    {
    }
}
