namespace Mobevo.Lang
{
    /// <summary>
    /// Klasa wskazywana dyrektywami using w mapowaniach; żaden jej element nie jest wywoływany
    /// </summary>
    public static class HibernateQuery
    {
    }
}
