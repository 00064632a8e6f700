/*
 * Card ranks from two to ace in rising value order, each paired with its sprite.
 */
using UnityEngine;

public enum ECardType
{
    CT_TWO = 0,
    CT_THREE,
    CT_FOUR,
    CT_FIVE,
    CT_SIX,
    CT_SEVEN,
    CT_EIGHT,
    CT_NINE,
    CT_TEN,
    CT_JACK,
    CT_QUEEN,
    CT_KING,
    CT_ACE
}

[System.Serializable]
public class CCardData
{
    public ECardType m_Type;

    public Sprite m_Sprite;
}
