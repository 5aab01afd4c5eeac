/*
 * Runs the level loop: each level builds a circle grid and spawns a boss whose Damage is the score
 * still needed. Hits score through GetCollision and DestroyCircle, and a missed ball goes through
 * GameOver(ball). Between levels ShowBonus offers two unchosen cards, and AddCard records the
 * pick, raises Level and starts the next level. Card effects are checked by state in the scoring
 * and collision methods. State and Time.timeScale together drive the pause, card, win and
 * game-over screens.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

namespace Script
{
    public class GameController : MonoBehaviour
    {
        public int Rating = 0;
        public int Level = 1;
        /// <summary>
        /// Points scored since the last missed ball; GameOver(ball) zeroes it.
        /// </summary>
        public int Damage = 0;
        public int BossDamage = 0;
        public TextMeshProUGUI RatingText;
        public TextMeshProUGUI DamageText;
        public TextMeshProUGUI HeartText;
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI SpeedText;


        public enum EState
        {
            Game, Card, GameOver, Pause, Win
        }

        public EState State = EState.Game;
        /// <summary>
        /// Cards picked so far; an effect is on while any entry has its state, so duplicates add
        /// nothing.
        /// </summary>
        public List<Cards> SelectCards = new List<Cards>();


        public GameObject Bonus;
        public Boss Boss;
        public GameObject Bomb;
        /// <summary>
        /// Card-choice object spawned by ShowBonus and destroyed by AddCard or Win.
        /// </summary>
        private GameObject CurrentBonus;
        /// <summary>
        /// Boss of the current level; its Damage counts down, and a miss costs a heart only while
        /// it is above zero.
        /// </summary>
        private Boss CurrentBoss;

        public GameObject WinUI;
        public GameObject GameOverUI;
        public GameObject PauseUI;

        public BallController Bullet;
        public BallController MainBullet;
        public GameObject[] Buffs;

        private GridBuilder GridBuilder;
        private BuffController BuffController;

        public int Health = 3;

        /// <summary>
        /// Fixed seed, so card offers and blue-circle rolls follow the same sequence on every
        /// launch; Restart does not reseed it.
        /// </summary>
        private Unity.Mathematics.Random random = new Unity.Mathematics.Random(4);

        /// <summary>
        /// Pool that ShowBonus draws from; offers and selections are matched by State, not by Text.
        /// </summary>
        private List<Cards> Cards = new List<Cards>(new[]
        {
            new Cards()
            {
                Text = "При столкновением с желтым шаром превращает другой шар в желтый",
                State = Script.Cards.textState.jellowMove
            },

            new Cards()
            {
                Text = "Если красный шар разбивается за один ход дает в 2 раза больше баллов",
                State = Script.Cards.textState.doubleDamage
            },

            new Cards()
            {
                Text = "Синие шары дают бонус с 60% вероятностью", State = Script.Cards.textState.addDouble
            },

                new Cards()
                {
                    Text = "Баллы за каждый следующий желтый шар умножаются на 2",
                    State = Script.Cards.textState.multiplyJellow
                },

                new Cards()
                {
                    Text = "Баллы умножаются на 0.5 за каждый уровень скорости",
                    State = Script.Cards.textState.speedBonus
                },

                new Cards() { Text = "Бонусы не исчезают при пропуске мяча", State = Script.Cards.textState.bonusSaver },

                new Cards()
                {
                    Text = "При пропуске мяча наносит 50% от накопленных баллов",
                    State = Script.Cards.textState.multiplyDamage
                },

            new Cards()
            {
                Text = "При попадении по красному шару дает +1 прочности случайному шару",
                State = Script.Cards.textState.redAddHealth
            },
        });

        private void Start()
        {
            GridBuilder = FindObjectOfType<GridBuilder>();
            BuffController = FindObjectOfType<BuffController>();

            Health = 3;
            StartGame();
        }

        public void Restart()
        {
            PauseUI.gameObject.SetActive(false);
            GameOverUI.gameObject.SetActive(false);
            WinUI.gameObject.SetActive(false);

            Health = 3;
            Rating = 0;
            Damage = 0;
            Level = 1;
            
            // The old boss is removed before StartGame spawns a new one.
            if (CurrentBoss != null)
            {
                if (CurrentBoss.gameObject != null)
                    Destroy(CurrentBoss.gameObject);
            }

            MainBullet.Reset(false);
            BuffController.Clear();

            SelectCards = new List<Script.Cards>();
            State = EState.Game;

            StartGame();
        }
        
        private void Update()
        {
            RatingText.text = Rating.ToString();
            DamageText.text = Damage.ToString();
            HeartText.text = Health.ToString();
            LevelText.text = Level.ToString();
            SpeedText.text = BuffController.Speed.ToString();

            if (State == EState.GameOver)
            {
                GameOverUI.gameObject.SetActive(true);
            }
            else
            {
                GameOverUI.gameObject.SetActive(false);
            }

            // GetKey stays true while Escape is held, so the pause repeats each frame; Continue
            // restores State and timeScale.
            if (Input.GetKey(KeyCode.Escape))
            {
                
                PauseUI.gameObject.SetActive(true);
                Time.timeScale = 0;
                State = EState.Pause;
            }

            if (Level > 4)
            {
                Win();
            }
        }

        /// <summary>
        /// Handles the chosen card: records it, removes the choice object, advances Level and
        /// builds the next level.
        /// </summary>
        public void AddCard(Script.Cards card)
        {
            SelectCards.Add(card);
            Destroy(CurrentBonus.gameObject);
            State = EState.Game;
            Level++;

            StartGame();
        }

        public void Continue()
        {
            State = EState.Game;
            PauseUI.gameObject.SetActive(false);
            Time.timeScale = 1;
        }

        public void StartGame()
        {
            State = EState.Game;
            Time.timeScale = 1;

            GridBuilder.GenerateCircle();

            CurrentBoss = Instantiate(Boss);
            // The boss target starts at 500 and is multiplied by 1.5 for each level past the
            // first, truncated at each step: level 2 gives 750, level 3 gives 1125 and level 4
            // gives 1687.
            CurrentBoss.Damage = 500;

            for (int i = 1; i < Level; i++)
            {
                CurrentBoss.Damage = (int)(CurrentBoss.Damage * 1.5f);
            }
        }

        /// <summary>
        /// Uniform pick; NextInt excludes its upper bound, so the index stays in range, and an
        /// empty list yields null.
        /// </summary>
        private Script.Cards GetRandomCard(List<Script.Cards> cards)
        {
            if (cards.Count == 0)
                return null;

            return cards[random.NextInt(0, cards.Count)];
        }

        public void GameOver()
        {
            State = EState.GameOver;
            GridBuilder.Hidden();
        }

        public void Win()
        {
            State = EState.Win;
            
            // Update can call Win every frame, so the choice object is skipped when it is missing
            // or already destroyed.
            if(CurrentBonus != null && !Unity.VisualScripting.UnityObjectUtility.IsDestroyed(CurrentBonus))
                Destroy(CurrentBonus.gameObject);
            WinUI.gameObject.SetActive(true);
            GridBuilder.Hidden();
        }

        /// <summary>
        /// Handles a missed ball. Without the bonusSaver card, the ball's Level drops to 0 and all
        /// buffs are cleared.
        /// </summary>
        public void GameOver(BallController ball)
        {
            //Если нет карточки
            if (!SelectCards.Any(x => x.State == Script.Cards.textState.bonusSaver))
            {
                ball.Level = 0;
                BuffController.Clear();
            }

            //Наносит урон
            if (SelectCards.Any(x => x.State == Script.Cards.textState.multiplyDamage))
            {
                // With multiplyDamage, half of the pending Damage, by integer division, hits the
                // boss and is added to Rating: Damage 75 subtracts 37.
                Instantiate(Bomb, CurrentBoss.transform.position, Quaternion.identity);
                CurrentBoss.Damage -= Damage / 2;
                Rating += Damage / 2;
            }

            // A heart is lost only while the boss still needs points; at zero hearts the game ends
            // and the grid is hidden.
            if (CurrentBoss.Damage > 0)
            {
                Health--;

                if (Health <= 0)
                {
                    State = EState.GameOver;
                    GridBuilder.Hidden();
                }
            }


            Damage = 0;
        }

        /// <summary>
        /// Applies card effects for a hit, separate from scoring: a yellow hit with jellowMove
        /// passes yellow to GridBuilder.SetColors, and a red hit with redAddHealth calls
        /// GridBuilder.AddHealth(1).
        /// </summary>
        public void Collision(Circle circle, BallController ball)
        {
            if (circle.Color == Color.yellow)
            {
                if (SelectCards.Any(x => x.State == Script.Cards.textState.jellowMove))
                {
                    GridBuilder.SetColors(Color.yellow);
                }
            }

            if (circle.Color == Color.red)
            {
                if (SelectCards.Any(x => x.State == Script.Cards.textState.redAddHealth))
                {
                    GridBuilder.AddHealth(1);
                }

                if (SelectCards.Any(x => x.State == Script.Cards.textState.redDouble))
                {
                    // Spawns two temporary red balls at the hit point with the ball's Level, each
                    // pushed by a random impulse no longer than 1.
                    for (int i = 0; i < 2; i++)
                    {
                        var extraBall = Instantiate(Bullet, ball.transform.position, Quaternion.identity);
                        extraBall.color = Color.red;
                        extraBall.Level = ball.Level;
                        extraBall.IsTemp = true;
                        var rb = extraBall.GetComponent<Rigidbody2D>();

                        Vector2 randomDirection = UnityEngine.Random.insideUnitCircle;

                        rb.AddForce(randomDirection * 1f, ForceMode2D.Impulse);
                    }
                }
            }
        }

        /// <summary>
        /// Points for one hit, from the circle color and ball Level, truncated to int at the end.
        /// </summary>
        public int GetCollision(Circle circle, BallController ball)
        {
            var color = circle.Color;
            var level = ball.Level;
            var lvlDamage = 0f;

            if (color == Color.yellow)
            {
                var rate = 1.5f;

                if (SelectCards.Any(x => x.State == Script.Cards.textState.multiplyJellow))
                {
                    rate = 2;
                }

                // Yellow grows geometrically: 10 at level 1, then multiplied by rate for each
                // further level. Level 3 goes 10, 15, 22.5 and returns 22, or 40 with
                // multiplyJellow; level 0 leaves 0.
                for (int i = 0; i < level; i++)
                {
                    if (i == 0)
                    {
                        lvlDamage = 10;
                    }
                    else
                    {
                        lvlDamage *= rate;
                    }
                }
            }
            else
            {
                // Other colors grow linearly: level 3 gives 30.
                lvlDamage = level * 10;
            }

            if (SelectCards.Any(x => x.State == Script.Cards.textState.speedBonus))
            {
                // speedBonus adds half the base for each Speed level: Speed 2 turns 30 into 60.
                lvlDamage = lvlDamage * (1 + BuffController.Speed * 0.5f);
            }

            return (int)lvlDamage;
        }

        /// <summary>
        /// Extra reward when a circle breaks; it returns 0 unless the red bonus applies.
        /// </summary>
        public int DestroyCircle(Circle circle)
        {
            if (circle.Color == Color.red)
            {
                // The bonus needs doubleDamage and the circle's FDamage equal to this controller's
                // Health. The reward sums 10 times each health step, so MaxHealth 2 gives 10 + 20
                // = 30.
                if (SelectCards.Any(x => x.State == Script.Cards.textState.doubleDamage) &&
                    circle.FDamage == Health)
                {
                    int reward = 0;

                    for (int i = 1; i <= circle.MaxHealth; i++)
                    {
                        reward += i * 10;
                    }
                    
                    return reward;
                }
            }

            if (circle.Color == Color.blue)
            {
                int chance = 30;

                if (SelectCards.Any(x => x.State == Script.Cards.textState.addDouble))
                {
                    chance = 60;
                }

                // A roll below chance, 30 or 60 out of 100, spawns a random Buffs prefab where the
                // circle was.
                if (random.NextInt(0, 100) < chance)
                {
                    Instantiate(Buffs[random.NextInt(0, Buffs.Length)], circle.transform.position, Quaternion.identity);
                }
            }

            return 0;
        }

        /// <summary>
        /// Enters Card state and offers two different unchosen cards. At Level 4, or when fewer
        /// than two cards remain, it goes straight to Win.
        /// </summary>
        public void ShowBonus()
        {
            State = EState.Card;

            if (Level == 4)
            {
                Win();
                return;
            }
            
            Script.Cards c1 = GetRandomCard(Cards.Where(x => !SelectCards.Any(c => c.State == x.State)).ToList());
            if (c1 == null || c1.Text == null)
            {
                Win();
                return;
            }
            Script.Cards c2 = GetRandomCard(Cards.Where(x => !SelectCards.Any(c => c.State == x.State) && x.State != c1.State).ToList());
            if (c2 == null || c2.Text == null)
            {
                Win();
                return;
            }
            
            CurrentBonus = Instantiate(Bonus);
            CurrentBonus.transform.Find("Card1").GetComponent<Script.Cards>().Text = c1.Text;
            CurrentBonus.transform.Find("Card1").GetComponent<Script.Cards>().State = c1.State;
            CurrentBonus.transform.Find("Card2").GetComponent<Script.Cards>().Text = c2.Text;
            CurrentBonus.transform.Find("Card2").GetComponent<Script.Cards>().State = c2.State;
        }
    }
}
