namespace FacebookDiscovery.Forms
{
    /// <summary>
    /// What an animation does once it reaches its final frame.
    /// </summary>
    public enum AnimationAction
    {
        /// <summary>
        /// Pause animation on the last frame.
        /// </summary>
        Pause = 0,

        /// <summary>
        /// Stop animation on the first frame.
        /// </summary>
        Stop = 1,

        /// <summary>
        /// Repeat animation from beginning.
        /// </summary>
        Repeat = 2
    }
}
