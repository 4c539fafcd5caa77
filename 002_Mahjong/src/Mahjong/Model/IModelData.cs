namespace Mahjong.Model
{
    /// <summary>
    /// A part of the model saved by Model as one string.
    /// </summary>
    public interface IModelData
    {
        void Recovery(string base64string);
        string Snapshot();
    }
}
