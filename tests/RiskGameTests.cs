/*
 * Tests cover the risk card game. Deal builds the game, runs one frame, starts a round with a
 * stake of 100, and waits one second for the deal. Picking a card compares it with the dealer's
 * card: higher doubles the stake, equal keeps it, and lower loses it. The tests then check the
 * faces, colliders, scales and win text.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Program;

public class RiskGameTests : SceneTest
{
    private static CRiskGame Deal()
    {
        CRiskGame _Game = BuildRisk();
        Run(FrameTime);
        _Game.StartGame(100);
        Run(1);
        return _Game;
    }

    [Fact]
    public void DealOpensDealerCardAndClosesPlayersCards()
    {
        CRiskGame _Game = Deal();

        Assert.Equal("100", _Game.WinText.text);
        Assert.Equal(_Game.DealerCard.GetCardType().ToString(), Face(_Game.DealerCard));
        Assert.All(_Game.Cards, _Card => Assert.Equal("Back", Face(_Card)));
        Assert.All(_Game.Cards, _Card => Assert.True(_Card.GetComponent<BoxCollider2D>().enabled));
        Assert.All(_Game.Cards.Append(_Game.DealerCard), _Card => Assert.True(_Card.GetComponent<AudioSource>().isPlaying));
        Assert.All(_Game.Cards, _Card => Assert.Equal(1, _Card.transform.localScale.x));
    }

    [Fact]
    public void PickOpensCardComparesAndTurnsTheOthersUp()
    {
        CRiskGame _Game = Deal();
        CCard _Picked = _Game.Cards[2];

        Mouse(_Picked, "OnMouseDown");
        // A press alone only shrinks the card to 0.97; the release is what opens it.
        Assert.Equal(0.97f, _Picked.transform.localScale.x);
        Mouse(_Picked, "OnMouseUp");
        Run(1);

        ECardType _Type = _Picked.GetCardType(), _DealerType = _Game.DealerCard.GetCardType();
        // Traced with stake 100: higher gives 200, equal gives 100, lower gives 0.
        string _Win = _Type > _DealerType ? "200" : _Type == _DealerType ? "100" : "0";
        Assert.Equal(_Win, _Game.WinText.text);
        Assert.All(_Game.Cards, _Card => Assert.Equal(_Card.GetCardType().ToString(), Face(_Card)));
        Assert.All(_Game.Cards, _Card => Assert.False(_Card.GetComponent<BoxCollider2D>().enabled));
    }

    [Fact]
    public void HigherDoublesEqualKeepsLowerLoses()
    {
        CRiskGame _Game = BuildRisk();
        // Only the eight remains in the card data, so the dealer's card is an eight, and the
        // expected 200/100/0 depend on that.
        _Game.CardsData = new List<CCardData> { _Game.CardsData.Single(_Data => _Data.m_Type == ECardType.CT_EIGHT) };
        Run(FrameTime);

        // The results are enumerated lazily inside Assert.Equal, so each round starts, deals and
        // opens a card in order.
        var _Wins = new[] { ECardType.CT_NINE, ECardType.CT_EIGHT, ECardType.CT_SEVEN }.Select(_Type =>
        {
            _Game.StartGame(100);
            Run(1);
            _Game.OnCardOpened(_Type);
            return _Game.WinText.text;
        });

        Assert.Equal(new[] { "200", "100", "0" }, _Wins);
    }

    [Fact]
    public void PressesOnDealerOpenOrSecondCardAreIgnored()
    {
        CRiskGame _Game = BuildRisk();
        Run(FrameTime);
        // A press before any round has started leaves the scale unchanged.
        Mouse(_Game.Cards[0], "OnMouseDown");
        Assert.Equal(1, _Game.Cards[0].transform.localScale.x);

        _Game.StartGame(100);
        Run(1);
        Mouse(_Game.DealerCard, "OnMouseDown");
        Mouse(_Game.DealerCard, "OnMouseUp");
        Assert.Equal(1, _Game.DealerCard.transform.localScale.x);
        Assert.True(_Game.Cards[0].GetComponent<BoxCollider2D>().enabled);

        // Releasing card 0 opens it, and after that a press on card 1 leaves its scale at 1.
        Mouse(_Game.Cards[0], "OnMouseUp");
        Mouse(_Game.Cards[1], "OnMouseDown");
        Assert.Equal(1, _Game.Cards[1].transform.localScale.x);
    }
}
