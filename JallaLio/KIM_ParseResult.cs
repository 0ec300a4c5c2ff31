namespace JallaLio
{
    /// <summary>
    /// What KIMparse found in a receive buffer.
    /// </summary>
    enum KIM_ParseResult
    {
        KIM_NULL,
        KIM_BOOTME,
        KIM_CANC_REPLY,
        KIM_ACK,
        KIM_NACK
    }
}
