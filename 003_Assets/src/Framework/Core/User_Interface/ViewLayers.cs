namespace UI
{
    // The canvas layers UIManager builds, back to front; each is also a sorting layer.
    public enum ViewLayers
    {
        Main,
        Modal,
        Prompt,
    }
}
