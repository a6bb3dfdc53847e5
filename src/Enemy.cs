/*
 * Patrol-and-chase enemy. FixedUpdate moves it horizontally between randomly chosen _moveSpots,
 * or, while a Player-tagged collider is in its trigger and Player.isHuman is true, follows the
 * player: it backs off when too close and holds still in between. Holding still sets _canAttack,
 * which Update combines with a cooldown timer to start the Attack coroutine. Update also switches
 * collider modes and facing from Player.isHuman, and Damage destroys the object once health
 * reaches zero or below.
 */
using System.Collections;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    #region ENEMY SETTINGS

    [Header("Enemy Settings")]
    [SerializeField] private int _maxHealth;                  
    [SerializeField] private int _damage;
    [SerializeField] private float _speed;
    [SerializeField] private float _startWaitTime;
    /// <summary>
    /// Beyond this distance from the player, the enemy approaches.
    /// </summary>
    [SerializeField] private float _stopingDistance;
    /// <summary>
    /// Below this distance the enemy backs away. It only stops and attacks between the two
    /// distances, which needs this to be smaller than _stopingDistance.
    /// </summary>
    [SerializeField] private float _retreatDistance;
    [SerializeField] private float _timeBtwAttack;
    /// <summary>
    /// Scales deltaTime in Attack, so a lunge lasts about 1/_attackSpeed seconds.
    /// </summary>
    [SerializeField] private float _attackSpeed;

    #endregion

    #region COMPONENTS    

    [Header("Components")]
    [SerializeField] private Transform[] _moveSpots;
    [SerializeField] private Transform _player;
    [SerializeField] private BoxCollider2D _boxCollider;
    [SerializeField] private BoxCollider2D _boxCollider2;

    #endregion

    #region OTHER

    public int _health;
    private int _randomSpot;
    private float _waitTime;
    private float _timer;
    private bool _isFollowing;
    private bool _canAttack;
    private bool _isDeath;

    #endregion

    public static Enemy instance;
    private GameObject _thisEnemy;

    #region MAIN METHODS

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        _thisEnemy = gameObject;
        _waitTime = _startWaitTime;
        _health = _maxHealth;
        _canAttack = false;
        _isDeath = false;
        // Starting at the cooldown lets the first attack fire as soon as _canAttack turns true.
        _timer = _timeBtwAttack;
        // Integer Random.Range excludes the upper bound, so the result is a valid index;
        // _moveSpots needs at least one entry.
        _randomSpot = Random.Range(0, _moveSpots.Length);
    }

    void FixedUpdate() 
    {
        Move();    
    }

    void Update()
    {
        if(gameObject != null)
        {
            Debug.Log(gameObject.name);
        }
        Debug.Log(_health);

        // The timer is reset only when an attack starts, so attacks come at least _timeBtwAttack
        // seconds apart.
        _timer += Time.deltaTime;

        if(CheckIfCanAttack() && _player && Player.isHuman && _timer >= _timeBtwAttack)
        {
            _timer = 0f;
            StartCoroutine("Attack");
        }

        // While Player.isHuman is true, _boxCollider is solid so OnCollisionEnter2D can deal
        // contact damage; otherwise it acts as a trigger and _boxCollider2 is off.
        if(Player.isHuman)
        {
            _boxCollider.isTrigger = false;
            _boxCollider2.enabled = true;
        }
        else if(!Player.isHuman)
        {
            _boxCollider.isTrigger = true;
            _boxCollider2.enabled = false;
        }

        if(!_isFollowing)
        {
            Face(_moveSpots[_randomSpot].position);
        }
        if(_isFollowing)
        {
            Face(_player.position);
        }
        // Following stops as soon as Player.isHuman is false, which returns Move to patrolling.
        if(!Player.isHuman)
        {
            _isFollowing = false;
        }
    }

    #region ADDITIONALLY METHODS

    #region FACE

    /// <summary>
    /// A 180-degree turn about y mirrors the enemy to face left. An equal x counts as facing right.
    /// </summary>
    private void Face(Vector3 pos)
    {
        if(pos.x >= transform.position.x)
        {
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else{
            transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }
    }

    #endregion

    #region DAMAGE SYSTEM

    public void Damage(int damage)
    {
        if(_isDeath)
        {
            return;
        }
        _health -= damage;
        // Health may go negative; for example, 10 health taking 15 damage reaches -5 and still
        // destroys the object.
        if (_health <= 0)
        {
            DestroyObj();
        }
    }

    private void DestroyObj()
    {
        Destroy(_thisEnemy);
    }

    #endregion

    #region MOVE METHOD

    private void Move()
    {
        if (!_isFollowing)
        {
            // Only x is chased and y stays the enemy's own. The step uses fixedDeltaTime because
            // Move runs from FixedUpdate.
            transform.position = Vector2.MoveTowards(transform.position, new Vector2(_moveSpots[_randomSpot].position.x, transform.position.y), _speed * Time.fixedDeltaTime);
            // Within 0.2 units the enemy waits _startWaitTime before picking a new random spot,
            // which can be the same one. Inside FixedUpdate, deltaTime equals the fixed step.
            if (Vector2.Distance(transform.position, new Vector2(_moveSpots[_randomSpot].position.x, transform.position.y)) < 0.2)
            {
                if (_waitTime <= 0)
                {
                    _randomSpot = Random.Range(0, _moveSpots.Length);
                    _waitTime = _startWaitTime;
                }
                else
                {
                    _waitTime -= Time.deltaTime;
                }
            }
        }
        if (_isFollowing)
        {
            // The distance check uses both axes, although movement is only horizontal.
            if (_player && Vector2.Distance(transform.position, _player.transform.position) > _stopingDistance)
            {
                transform.position = Vector2.MoveTowards(transform.position, new Vector2(_player.transform.position.x, transform.position.y), _speed * Time.fixedDeltaTime);
                _canAttack = false;
            }
            else if (_player && Vector2.Distance(transform.position, _player.transform.position) < _retreatDistance)
            {
                // A negative maxDistanceDelta makes MoveTowards step away from the target.
                transform.position = Vector2.MoveTowards(transform.position, new Vector2(_player.transform.position.x, transform.position.y), -_speed * Time.fixedDeltaTime);
                _canAttack = false;
            }
            else
            {
                transform.position = transform.position;
                // Only this middle band enables attacking.
                _canAttack = true;
            }
        }
    }

    #endregion

    #region ATTACK METHODS

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && Player.isHuman)
        {
            _isFollowing = true;
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && Player.isHuman)
        {
            _isFollowing = false;
        }
    }
    /// <summary>
    /// Stay sets following again on each step, so it also starts if Player.isHuman becomes true
    /// while the player is already inside.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player" && Player.isHuman)
        {
            _isFollowing = true;
        }
    }
    /// <summary>
    /// Collision callbacks need a solid collider, so contact damage only occurs while Update keeps
    /// _boxCollider non-trigger.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision) 
    {
        if (collision.gameObject.tag == "Player" && Player.isHuman)
        {
            Player.instance.GetDamage(_damage);
        }
    }

    private bool CheckIfCanAttack()
    {
        return _canAttack;
    }  

    private IEnumerator Attack()
    {
        // Damage is dealt once at the start; the loop is only the lunge motion, aimed at the
        // player's position captured here.
        Player.instance.GetDamage(_damage);
        Vector2 originalPosition = transform.position;
        Vector2 playerPosition = _player.transform.position;
        float percent = 0f;

        while (percent <= 1f)
        {
            percent += Time.deltaTime * _attackSpeed;
            // 4(p - p²) rises from 0 to 1 at p = 0.5 and falls back to 0 at p = 1. For example, p
            // = 0.25 gives 0.75 of the way, so the enemy touches the recorded spot at the midpoint
            // and returns.
            float formula = (-Mathf.Pow(percent, 2f) + percent) * 4f;
            // Lerp clamps t to 0..1, so a last percent just over 1 still lands on
            // originalPosition.
            transform.position = Vector2.Lerp(originalPosition, playerPosition, formula);
            yield return null;
        }
    }   

    #endregion

    #endregion

    #endregion
        
}
