/*
 * Drives a 2D character that switches between a flying ghost form (trigger collider, no gravity)
 * and a walking human form (solid collider, gravity 1). Mana is gained in ghost form by draining
 * an enemy in range, and drains while human; when it reaches zero, Update switches back to ghost.
 * Awake wires the input callbacks, FixedUpdate moves the body, and Update refreshes prompts and
 * bars and destroys the object at zero health. Mana, health and the form flags are static, so
 * every Player shares them, and Start resets them.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

/// <summary>
/// These components must exist so OnValidate can fill in the Rigidbody2D and Animator fields.
/// </summary>
[RequireComponent(typeof(Rigidbody2D), typeof(Animator))]

public class Player : MonoBehaviour 
{
    public static Player instance;
    [Header("Player Settings")]
    [SerializeField] float _speed;
    [SerializeField] float _flySpeed;
    [SerializeField] float _startTimer;
    [SerializeField] int _damage;
    [SerializeField] int _maxMana;
    [SerializeField] int _breakDownMana;
    [SerializeField] int _maxHealth;
    [SerializeField] bool _breakDownBarrier;
    float _timer;
    static int _mana;

    [Header("Components")]
    [SerializeField] Rigidbody2D _rigidbody;
    [SerializeField] BoxCollider2D _boxCollider;
    [SerializeField] Animator _animator;
    [SerializeField] Slider _manaBar;
    [SerializeField] Slider _healthBar;
    [SerializeField] TextMeshProUGUI _interectiveText;
    [SerializeField] GameObject _ghostSprite;
    [SerializeField] GameObject _cultistSprite;
    float _inputDirectionX;
    float _inputDirectionY;
    bool _isFacingRight = false;
    bool _isAddition = false;
    bool _isBreak = false;
    public static bool isHuman = false;
    public static bool isDeath = false;
    static int _health;

    PlayerInput _playerInput;
    Enemy _enemy;
    Barrier _barrier;
    /// <summary>
    /// Holds the drain coroutine that is currently waiting, so GhostMode can stop it.
    /// </summary>
    IEnumerator _manaSubtraction;
    private void Awake()
    {
        instance = this;
        _enemy = new Enemy();
        _playerInput = new PlayerInput();
        _playerInput.Enable();
        _playerInput.Main.ChangeMode.performed += _ => ChangeMode();
        _playerInput.Main.ChangeMode1.performed += _ => GhostMode();
        // Interactive has two handlers. ManaAddition acts only in ghost form and BreakDownBarrier
        // only in human form, so one press does at most one of them.
        _playerInput.Main.Interactive.performed += _ => StartCoroutine(ManaAddition());
        _playerInput.Main.Interactive.performed += _ => BreakDownBarrier();
    }
    void Start()
    {
        Time.timeScale = 1f;
        _interectiveText.text = "";
        isHuman = false;
        isDeath = false;
        _isAddition = false;
        _health = _maxHealth;
        _mana = 0;
        // The bar shows mana as a fraction of the maximum, e.g. 0 / 100 = 0.
        _manaBar.value = (float)_mana / _maxMana;
    }
    private void FixedUpdate()
    {
        Move();
    }
    void Update()
    {
        if (_mana > 0)
        {
            _interectiveText.text = $"Вы можете перевоплотиться: F";
        }

        // This is the automatic return to ghost form once draining or breaking a barrier has used
        // up the mana.
        if (_mana <= 0 && isHuman)
        {
            isHuman = !isHuman;
            _boxCollider.isTrigger = true;
            _rigidbody.gravityScale = 0;
            _ghostSprite.SetActive(true);
            _cultistSprite.SetActive(false);
        }

        // This runs after the mana prompt, so in human form this text replaces it.
        if (isHuman)
        {
            _interectiveText.text = $"Вы можете превратиться в призрака: R";

        }

        if (_health <= 0)
        {
            DestroyObj();
        }

        UpdateHealthUI();
        UpdateManaUI();
    }

    /// <summary>
    /// Awake runs before OnEnable, so the input object already exists here.
    /// </summary>
    private void OnEnable()
    {
        _playerInput.Enable();
    }
    private void OnDisable()
    {
        _playerInput.Disable();
    }

    private void OnValidate()
    {
        if (_rigidbody == null)
        {
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Enemy")
        {
            _isAddition = true;
            _enemy = collision.GetComponent<Enemy>();
            _interectiveText.enabled = true;
            _interectiveText.text = $"Вы можете набрать маны: E";
        }

        if (collision.gameObject.tag == "Barrier" && isHuman)
        {
            _isBreak = true;
            _barrier = collision.GetComponent<Barrier>();
            _interectiveText.enabled = true;
            _interectiveText.text = $"Сломать браьер: E";
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            _interectiveText.text = "";
            if(_isAddition)
            {
                _isAddition = false;
            }
        }
        
        if(collision.gameObject.tag == "Barrier" && isHuman)
        {
            _isBreak = false;
        }
    }

    void Move()
    {
        // Horizontal speed is input times _speed, e.g. 1 × 5 = 5. Vertical speed keeps gravity's
        // value in human form and is replaced by input times _flySpeed in ghost form.
        _inputDirectionX = _playerInput.Main.Movement.ReadValue<Vector2>().x;
        _inputDirectionY = _playerInput.Main.Movement.ReadValue<Vector2>().y;
        _rigidbody.velocity = new Vector2(_inputDirectionX * _speed, _rigidbody.velocity.y);
        if(!isHuman)
        {
            _rigidbody.velocity = new Vector2(_rigidbody.velocity.x, _inputDirectionY * _flySpeed);
        }
        // Flips when x is negative and the flag is false, or positive and the flag is true, so the
        // flag is true after moving left.
        if (!_isFacingRight && _inputDirectionX < 0f)
        {
            Flip();
            _animator.SetBool("isRuningRight", true);
        }
        if (_isFacingRight && _inputDirectionX > 0f)
        {
            Flip();
            _animator.SetBool("isRuningRight", true);
        }
        if(_inputDirectionX == 0)
        {
            _animator.SetBool("isRuningRight", false);
        }
    }
    private void Flip()
    {
        _isFacingRight = !_isFacingRight;
        // Negating the x scale mirrors the object together with its children.
        Vector2 localscale = gameObject.transform.localScale;
        localscale.x *= -1;
        transform.localScale = localscale;
    }

    void ChangeMode()
    {
        // The upper limit is the literal 100, not _maxMana.
        if (_mana >= 0 && isHuman == false && _mana <= 100)
        {
            isHuman = !isHuman;
            _interectiveText.text = "";
            _boxCollider.isTrigger = false;
            _rigidbody.gravityScale = 1;
            _ghostSprite.SetActive(false);
            _cultistSprite.SetActive(true);
            StartCoroutine(_manaSubtraction = ManaSubtraction());

        }
        if (_mana == 100)
        {
            _interectiveText.text = $"Вы больше не можете набрать маны";
        }
    }
    void GhostMode()
    {
        if(isHuman)
        {
            isHuman = !isHuman;
            _boxCollider.isTrigger = true;
            _rigidbody.gravityScale = 0;
            _ghostSprite.SetActive(true);
            _cultistSprite.SetActive(false);
            StopCoroutine(_manaSubtraction);
        }
    }
    /// <summary>
    /// Each run removes 4 mana, waits one second and starts a new copy of itself, storing it in
    /// _manaSubtraction. Starting at 10, mana goes 6, 2, then -2, and the chain stops.
    /// </summary>
    IEnumerator ManaSubtraction()
    {
        if(isHuman && _mana > 0)
        {
            _mana -= 4;
            UpdateManaUI();
            if (_mana <= 0)
            {
                yield break;
            }
            yield return new WaitForSeconds(1f);
            StartCoroutine(_manaSubtraction = ManaSubtraction());
        }
    }
    /// <summary>
    /// While in ghost form and in an enemy's range, every 0.5 s it adds _damage to mana and deals
    /// the same damage to the enemy. With max 100 and damage 30, mana goes 30, 60, 90, then 120,
    /// which is set to 100. Leaving the range ends the chain at the next run, and each press starts
    /// its own chain.
    /// </summary>
    IEnumerator ManaAddition()
    {
        if(isHuman == false && _mana <= _maxMana && _isAddition)
        {
            _isAddition = true;
            _mana += _damage;
            _enemy.Damage(_damage);
            UpdateManaUI();
            if(_mana >= _maxMana)
            {
                _isAddition = false;
                _mana = _maxMana;
                yield break;
            }
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(ManaAddition());
        }
    }
    /// <summary>
    /// Sets the public static death flag before the GameObject is destroyed.
    /// </summary>
    public void DestroyObj()
    {
        isDeath = true;
        Destroy(gameObject);
    }

    private void UpdateManaUI()
    {
        _manaBar.value = (float)_mana / _maxMana;
    }
    private void UpdateHealthUI()
    {
        _healthBar.value = (float)_health / _maxHealth;
    }

    void BreakDownBarrier()
    {
        // Needs the serialized permission, human form and a barrier in range. The mana is spent
        // without a balance check, so mana can go negative, which makes Update switch back to
        // ghost form.
        if(_breakDownBarrier && isHuman && _isBreak)
        {
            _mana -= _breakDownMana;
            _barrier.Death();
        }
    }
    /// <summary>
    /// Only lowers the shared health; Update handles death when health is zero or less.
    /// </summary>
    public void GetDamage(int damage)
    {
        _health = _health - damage;
    }
}
