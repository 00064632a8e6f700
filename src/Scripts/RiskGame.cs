/*
 * Plays a double-or-nothing round on the stake shown in WinText. StartGame deals the dealer's card
 * open and the four player cards closed, each drawn at random from CardsData. OnCardSelected turns
 * off clicks on all four, and OnCardOpened compares the opened rank with the dealer's, sets the
 * new stake and opens every card still closed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CRiskGame : MonoBehaviour
{
    public CCard DealerCard;

    public List<CCard> Cards;

    public Sprite BackSprite;

    public List<CCardData> CardsData;

    public float OpeningCardTime = 0.5f;

    public TMPro.TextMeshProUGUI WinText;

    private int m_WinSum;

    void Start()
    {
        DealerCard.Init(this, BackSprite, true);
        foreach (var _Card in Cards)
        {
            _Card.Init(this, BackSprite, false);
        }
    }

    public float GetOpeningCardTime()
    {
        return OpeningCardTime;
    }

    public void StartGame(int _WinSum)
    {
        SetWinSum(_WinSum);

        DealCard(DealerCard);
        DealerCard.OpenCard();
        foreach (var _Card in Cards)
        {
            DealCard(_Card);
            _Card.CloseCard();
        }
    }

    public void OnCardSelected()
    {
        foreach (var _Card in Cards)
        {
            _Card.SetClickEnabled(false);
        }
    }

    public void OnCardOpened(ECardType _Type)
    {
        ECardType _DealerType = DealerCard.GetCardType();
        // With a stake of 100, CT_QUEEN against a dealer's CT_NINE gives 200, CT_TWO gives 0, and
        // a tie leaves 100.
        if (_Type > _DealerType)
        {
            SetWinSum(m_WinSum * 2);
        }
        else if (_Type < _DealerType)
        {
            SetWinSum(0);
        }

        foreach (var _Card in Cards)
        {
            if (_Card.IsOpen() == false)
            {
                _Card.OpenCard();
            }
        }
    }

    private void DealCard(CCard _Card)
    {
        // The int Range leaves out its maximum, so the index runs 0 to Count - 1; draws repeat
        // freely.
        _Card.SetData(CardsData[Random.Range(0, CardsData.Count)]);
        _Card.SetStartState();
    }

    private void SetWinSum(int _WinSum)
    {
        m_WinSum = _WinSum;
        WinText.text = _WinSum.ToString();
    }
}
