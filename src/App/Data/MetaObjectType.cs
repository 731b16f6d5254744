namespace App.Data
{
    /// <summary>
    /// Map object kinds. The names are resource paths "MetaGame/&lt;Type&gt;" and, lower-cased, the
    /// names of the additive racing levels; None is the fog placeholder.
    /// </summary>
    public enum MetaObjectType
    {
        None,
        Nucleus,
        Centrosome,
        Golgi,
        Lysosome,
        Mitochondrion,
        Ribosome,
        Vesicle
    }
}
