/*
 * Contract for turning a filename string into another string through one parse method.
 */
namespace RENVAREX.Bridge.Extensions.SendtoRevExtension.Parsers
{
    interface IFilenameParser
    {
        string parse(string filename);
    }

}
